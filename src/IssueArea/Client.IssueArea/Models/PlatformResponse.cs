using System;
using Client.IssueArea.Enums;

namespace Client.IssueArea.Models
{
    /// <summary>
    /// Состояние платформы, которое она отдает по GET /api/platform
    /// </summary>
    public class PlatformResponse
    {
        /// <summary>
        /// Номер заказа; пустая строка, если платформа свободна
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

        /// <summary>
        /// Состояние
        /// </summary>
        public PlatformState State { get; set; }

        /// <summary>
        /// Время последней активации (UTC)
        /// </summary>
        public DateTime LastActivation { get; set; }

        /// <summary>
        /// Время последней смены номера заказа (UTC)
        /// </summary>
        public DateTime LastOrderNumberUpdate { get; set; }
    }
}
