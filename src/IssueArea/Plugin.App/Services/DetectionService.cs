/*
 * Finds which hosts on the machine's local IPv4 networks answer as platforms. GetPlatformIPList
 * drives the steps: GetScanIpList lists every address in each local /24 network minus the saved
 * AutoIps, and GetAvailableIpList pings those concurrently. The saved AutoIps are then appended
 * without a ping, and GetAvailablePlatforms keeps only the addresses for which the communication
 * service returns platform info. A static lock lets only one search run at a time across all
 * instances, and a failure caught in GetPlatformIPList yields an empty list instead of an
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using DynamicData;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using Plugin.Sdk.Services;
using Serilog;

namespace Plugin.App.Services
{
    public sealed class DetectionService : IDetectionService
    {
        /// <summary>
        /// Static, so callers holding separate instances never run overlapping sweeps; a second
        /// caller blocks until the first one finishes.
        /// </summary>
        private static readonly object _lock = new object();
        
        private readonly ICommunicationService _communicationService;
        private readonly BaseConfigurationService<IssueAreaConfig> _configurationService;
        private readonly ILogger _logger;

        public DetectionService(ICommunicationService communicationService, BaseConfigurationService<IssueAreaConfig> configurationService, ILogger logger)
        {
            _configurationService = configurationService;
            _communicationService = communicationService;
            _logger = logger;
        }
        
        public List<IPAddress> GetPlatformIPList()
        {
            lock (_lock)
            {
                try
                {
                    var sw = Stopwatch.StartNew();
                    
                    // .Result blocks this thread until every ping task ends. The saved AutoIps
                    // were left out of the sweep and are added back here, so they skip the ping
                    // but still get the platform check, even when they lie outside the local
                    // networks.
                    var availableIPs = GetAvailableIpList().Result.ToList();
                    availableIPs.AddRange(_configurationService.Get().AutoIps);

                    var availableIpsParsed = new List<IPAddress>();
                    if (availableIPs != null && availableIPs.Any())
                    {
                        // IPAddress.Parse throws on a malformed saved entry, and the catch below
                        // then turns the whole search into an empty result.
                        availableIpsParsed = availableIPs.Select((ipString) => IPAddress.Parse(ipString)).ToList();
                    }
                    else
                    {
                        _logger.Warning("Поиск доступных IP завершен за {Time:F3}. Доступных IP адресов не было найдено");
                        return new List<IPAddress>();
                    }
                    
                    _logger.Information("Поиск доступных IP завершен за {Time} сек: {AvailableIPs}", sw.Elapsed.TotalSeconds, availableIpsParsed);
                    // Restarting splits the timing, so the next log measures only the platform
                    // probes.
                    sw.Restart();
                    
                    var platforms = GetAvailablePlatforms(availableIpsParsed);
                    
                    _logger.Information("Поиск платформ завершен за {Time} сек: {PlatformIPs}", sw.Elapsed.TotalSeconds, platforms);
                    return platforms;
                }
                catch(Exception ex)
                {
                    _logger.Error(ex, "При поиске актуальных доступных платформ возникла непредвиденная ошибка: {ErrorMessage}", ex.Message);
                    return new List<IPAddress>();
                }
            }
        }
        
        private List<IPAddress> GetAvailablePlatforms(List<IPAddress> availableIPs)
        {
            // Probes each address one after another, so this step grows with the number of hosts
            // that answered the ping.
            return availableIPs.Where((ip) => _communicationService.GetPlatformInfo(ip, false) != null).ToList();
        }
        
        private async Task<List<string>> GetAvailableIpList()
        {
            // Таймаут пинга
            const int pingTimeout = 1000;
        
            // Таймаут таска
            var taskPingTimeout = TimeSpan.FromSeconds(3); 
            
            var resultIps = new List<string>();

            var ipsForScan = GetScanIpList();
            
            var tasks = new List<Task>();
            foreach (var ip in ipsForScan)
            {
                // One task per address, so a single /24 network starts 256 concurrent pings.
                tasks.Add(Task.Run(async () =>
                {
                    using (var ping = new Ping())
                    {
                        try
                        {
                            var pingTask = ping.SendPingAsync(ip, pingTimeout);
                            // The ping has its own 1000 ms timeout; the three-second delay is a
                            // second bound in case the ping task does not finish.
                            var delayTask = Task.Delay(taskPingTimeout, new CancellationTokenSource(taskPingTimeout).Token);

                            await Task.WhenAny(pingTask, delayTask);
                            if (!pingTask.IsCompleted)
                            {
                                // When the delay wins, this exception reaches the catch below,
                                // which drops the address silently.
                                throw new OperationCanceledException("Превышен лимит времени");
                            }
                        
                            // A ping that times out completes with a non-Success status, so its
                            // address is simply not added.
                            if (pingTask.Result.Status == IPStatus.Success)
                            {
                                // resultIps is a plain List written from many tasks, so each Add
                                // is done under its lock.
                                lock (resultIps)
                                {
                                    resultIps.Add(ip);
                                }
                            }
                        }
                        catch (OperationCanceledException)
                        {
                            return;
                        }
                        catch (Exception ex)
                        {
                            _logger.Error(ex, "При отправки ping на {ip} возникла непредвиденная ошибка: {ErrorMessage}", ip, ex.Message);
                        }
                    }
                }));
            }

            await Task.WhenAll(tasks);
            
            return resultIps.Distinct().ToList();
        }
        
        private List<string> GetScanIpList()
        {
            try
            {
                var ipIntervalsForScan = Dns.GetHostEntry(Dns.GetHostName()).AddressList
                    .Where((ip) => ip.AddressFamily == AddressFamily.InterNetwork)
                    .Select((ip) => ip.ToString())
                    .Select(ipString => ipString.Remove(ipString.LastIndexOf('.'), ipString.Length - ipString.LastIndexOf('.')))
                    .Distinct()
                    .ToArray();
            
                var ipsForScans = new List<string>();
                for (int i = 0; i < ipIntervalsForScan.Length; i++)
                {
                    // j runs from 0 to 255 inclusive, so each prefix yields 256 addresses,
                    // including .0, .255 and the machine's own address.
                    for (int j = 0; j <= 255; j++)
                    {
                        ipsForScans.Add($"{ipIntervalsForScan[i]}.{j}");
                    }
                }
                
                // Saved AutoIps are removed from the sweep here; GetPlatformIPList adds them back
                // afterwards.
                ipsForScans.RemoveMany(_configurationService.Get().AutoIps);
                
                return ipsForScans;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "При составлении списка всех возможных IP адресов возникла непредвиденная ошибка: {ErrorMessage}", ex.Message);
                // An empty sweep means only the saved AutoIps reach the platform check.
                return new List<string>();
            }
        }
    }
}
