using System.Net;
using Client.IssueArea.Models;

namespace Plugin.App.Interfaces
{
    /// <summary>
    /// Сервис обмена данными с платформой
    /// </summary>
    public interface ICommunicationService
    {
        /// <summary>
        /// Получает состояние платформы; null, если платформа не ответила
        /// </summary>
        /// <param name="ipAddress">Адрес платформы</param>
        /// <param name="extendedLogging">Логировать ошибки запроса</param>
        PlatformResponse GetPlatformInfo(IPAddress ipAddress, bool extendedLogging = true);

        /// <summary>
        /// Устанавливает данные на платформе; true, если платформа их приняла
        /// </summary>
        /// <param name="ipAddress">Адрес платформы</param>
        /// <param name="platformInfo">Номер заказа, текст, цвет и эффект</param>
        bool SetPlatformInfo(IPAddress ipAddress, PlatformParam platformInfo);

        /// <summary>
        /// Снимает резерв с платформы
        /// </summary>
        /// <param name="ipAddress">Адрес платформы</param>
        void ClearPlatform(IPAddress ipAddress);
    }
}
