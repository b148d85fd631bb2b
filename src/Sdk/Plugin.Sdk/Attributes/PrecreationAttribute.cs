using System;

namespace Plugin.Sdk.Attributes
{
    /// <summary>
    /// Класс создается сразу при запуске плагина (воркеры, обработчики событий)
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PrecreationAttribute : Attribute
    {
    }
}
