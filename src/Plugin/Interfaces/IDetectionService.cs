using System.Collections.Generic;
using System.Net;

namespace Plugin.App.Interfaces
{
    /// <summary>
    /// Сервис поиска платформ в локальной сети
    /// </summary>
    public interface IDetectionService
    {
        /// <summary>
        /// Опрашивает локальные сети /24 и сохраненные автоматические адреса и возвращает адреса, на которых отвечает платформа
        /// </summary>
        List<IPAddress> GetPlatformIPList();
    }
}
