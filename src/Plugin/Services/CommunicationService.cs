/*
 * Wraps the platform client's get and set calls for a platform at an IP address and turns each
 * response into a plain result. Failures are logged, except when the error's type is exactly
 * TaskCanceledException. GetPlatformInfo logs only when extendedLogging is true and returns the
 * response data. SetPlatformInfo reports success as HTTP 200. ClearPlatform writes an empty
 * payload and logs whether it worked.
 */
using System.Net;
using System.Threading.Tasks;
using Client.IssueArea.Interfaces;
using Client.IssueArea.Models;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using RestSharp;
using Serilog;

namespace Plugin.App.Services
{
    /// <inheritdoc />
    public sealed class CommunicationService : ICommunicationService
    {
        private readonly IPlatformClient _client;
        private readonly ILogger _logger;

        /// <inheritdoc />
        public CommunicationService(
            IPlatformClient client, 
            ILogger logger)
        {
            _client = client;
            _logger = logger;
        }

        /// <inheritdoc />
        public PlatformResponse GetPlatformInfo(IPAddress ipAddress, bool extendedLogging = true)
        {
            var response = _client.GetInfo(ipAddress, extendedLogging);

            if (response.ErrorException != null && extendedLogging)
            {
                // Comparing with GetType matches TaskCanceledException itself only, so a subclass
                // of it is still logged.
                if (response.ErrorException.GetType() != typeof(TaskCanceledException))
                {
                    _logger.Error(
                        "Запрос на получение статуса платформы {IPAddress} вернул ошибку. ErrorMessage: {ErrorMessage}",
                        ipAddress, response.ErrorMessage);
                }
            }

            // Data is returned even after an error and may then be null; ReserveManagementService
            // skips a platform whose info is null.
            return response.Data;
        }

        /// <inheritdoc />
        public bool SetPlatformInfo(IPAddress ipAddress, PlatformParam platformInfo)
        {
            var response = _client.SetInfo(ipAddress, platformInfo);
            if (response.ErrorException != null)
            {
                if (response.ErrorException.GetType() != typeof(TaskCanceledException))
                {
                    _logger.Error(
                        "Запрос на установку данных на платформе {IPAddress} вернул ошибку. ErrorMessage: {ErrorMessage}",
                        ipAddress, response.ErrorMessage);
                }
            }
            // Success depends only on the status code. An error that was skipped by the log filter
            // above still returns false here unless the status is 200.
            if (response.StatusCode != HttpStatusCode.OK)
            {
                return false;
            }

            return true;
        }

        /// <inheritdoc />
        public void ClearPlatform(IPAddress ipAddress)
        {
            // Empty order number and text, PlatformColor.None (0) and effect 0. An empty order
            // number is what ReserveManagementService looks for when picking a free platform.
            var platformEmpty = new PlatformParam(string.Empty, string.Empty, PlatformColor.None, 0);
            var response = _client.SetInfo(ipAddress, platformEmpty);
            if(response.ErrorException!=null)
            {
                if (response.ErrorException.GetType() != typeof(TaskCanceledException))
                {
                    _logger.Error("Запрос на очистку данных с платформы {IPAddress} вернул ошибку. ErrorMessage: {ErrorMessage}",
                        ipAddress,response.ErrorMessage);
                }
            }
            if (response.StatusCode != HttpStatusCode.OK)
            {
                // This warning is written even when the request error was already logged above.
                _logger.Warning("Не удалось очистить платформу {IP} от резерва", ipAddress);
                return;
            }

            _logger.Information("С платформы {IP} снят резерв", ipAddress);
        }
    }
}
