using System.Net;
using Client.IssueArea.Models;
using RestSharp;

namespace Client.IssueArea.Interfaces
{
    /// <summary>
    /// HTTP-клиент платформы
    /// </summary>
    public interface IPlatformClient
    {
        /// <summary>
        /// Запрашивает состояние платформы
        /// </summary>
        /// <param name="ipAddress">Адрес платформы</param>
        /// <param name="extendedLogging">Логировать ошибки запроса</param>
        RestResponse<PlatformResponse> GetInfo(IPAddress ipAddress, bool extendedLogging);

        /// <summary>
        /// Устанавливает данные на платформе
        /// </summary>
        /// <param name="ipAddress">Адрес платформы</param>
        /// <param name="param">Номер заказа, текст, цвет и эффект</param>
        RestResponse SetInfo(IPAddress ipAddress, PlatformParam param);
    }
}
