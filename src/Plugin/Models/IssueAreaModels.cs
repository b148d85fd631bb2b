namespace Plugin.App.Models;

/// <summary>
/// Цвета выдачи.
/// </summary>
internal static class PlatformColor
{
    /// <summary>
    /// Выключить.
    /// </summary>
    public static readonly int None = 0;

    /// <summary>
    /// Желтый.
    /// </summary>
    public static readonly int Yellow = 255 * 256 + 255 * 256 * 256;

    /// <summary>
    /// Зеленый.
    /// </summary>
    public static readonly int Green = 255 * 256;

    /// <summary>
    /// Красный.
    /// </summary>
    public static readonly int Red = 255 * 256 * 256;

    /// <summary>
    /// Фиолетовый.
    /// </summary>
    public static readonly int Purple = 255 + 255 * 256 * 256;

    /// <summary>
    /// Синий.
    /// </summary>
    public static readonly int Blue = 255;

    /// <summary>
    /// Белый.
    /// </summary>
    public static readonly int White = 255 + 255 * 256 + 255 * 256 * 256;
}

public class PlatformContent
{
    /// <summary>
    /// Номер заказа
    /// </summary>
    public string OrderNumber { get; set; }

    /// <summary>
    /// Отображаемый текст
    /// </summary>
    public string Text { get; set; }

    /// <summary>
    /// Цвет
    /// </summary>
    public int Color { get; set; }

    /// <summary>
    /// Эффект
    /// </summary>
    public int Effect { get; set; }
}
