/*
 * Talks HTTP to an issue platform at a given IP address. GetInfo sends GET api/platform, and
 * SetInfo posts a PlatformParam as a JSON body to the same resource. Each call builds its own
 * RestClient with a one-second timeout and disposes it when the call ends, so calls share no
 * connection state.
 */
using System;
using System.Net;
using Client.IssueArea.Interfaces;
using Client.IssueArea.Models;
using RestSharp;
using Serilog;

namespace Client.IssueArea
{
    /// <inheritdoc />
    public sealed class PlatformClient : IPlatformClient
    {
        private const string PlatformResource = "api/platform";

        /// <summary>
        /// Короткий таймаут: при поиске платформ опрашиваются все адреса сети по очереди
        /// </summary>
        private static readonly TimeSpan _timeout = TimeSpan.FromSeconds(1);

        private readonly ILogger _logger;

        /// <summary>
        /// .ctor
        /// </summary>
        public PlatformClient(ILogger logger)
        {
            _logger = logger;
        }

        /// <inheritdoc />
        public RestResponse<PlatformResponse> GetInfo(IPAddress ipAddress, bool extendedLogging)
        {
            using var client = CreateClient(ipAddress);
            // ExecuteGet hands back the response, with its StatusCode, rather than throwing on an
            // unreachable address, so callers judge success from the response.
            var response = client.ExecuteGet<PlatformResponse>(new RestRequest(PlatformResource));
            if (extendedLogging)
            {
                _logger.Debug("GET {IPAddress}: {StatusCode}", ipAddress, response.StatusCode);
            }

            return response;
        }

        /// <inheritdoc />
        public RestResponse SetInfo(IPAddress ipAddress, PlatformParam param)
        {
            using var client = CreateClient(ipAddress);
            return client.ExecutePost(new RestRequest(PlatformResource).AddJsonBody(param));
        }

        /// <summary>
        /// The timeout applies to each request on its own, so probing one silent address costs
        /// about one second.
        /// </summary>
        private static RestClient CreateClient(IPAddress ipAddress) =>
            new(new RestClientOptions($"http://{ipAddress}") { Timeout = _timeout });
    }
}
