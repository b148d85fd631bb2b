namespace Client.IssueArea.Models
{
    /// <summary>
    /// Данные, которые устанавливаются на платформе через POST /api/platform
    /// </summary>
    public class PlatformParam
    {
        /// <summary>
        /// .ctor
        /// </summary>
        public PlatformParam(string orderNumber, string text, int color, int effect)
        {
            OrderNumber = orderNumber;
            Text = text;
            Color = color;
            Effect = effect;
        }

        /// <summary>
        /// Номер заказа
        /// </summary>
        public string OrderNumber { get; }

        /// <summary>
        /// Отображаемый текст
        /// </summary>
        public string Text { get; }

        /// <summary>
        /// Цвет
        /// </summary>
        public int Color { get; }

        /// <summary>
        /// Эффект
        /// </summary>
        public int Effect { get; }
    }
}
