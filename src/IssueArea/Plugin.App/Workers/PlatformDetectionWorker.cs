/*
 * Keeps the saved AutoIps in step with the platforms currently found on the network. The
 * constructor hands the base worker a three-minute interval and starts it. When auto detection is
 * enabled, each Elapsed call runs a detection search and compares the result with the saved
 * addresses. It then logs what disappeared or appeared and saves the new list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Awesome.Worker.Base;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using Plugin.Sdk.Attributes;
using Plugin.Sdk.Services;
using Serilog;

namespace Plugin.App.Workers
{
    [Precreation]
    public class PlatformDetectionWorker : BaseWorker
    {
        private readonly IDetectionService _detectionService;
        private readonly ILogger _logger;
        private readonly BaseConfigurationService<IssueAreaConfig> _configurationService;

        public PlatformDetectionWorker(ILogger logger, IDetectionService detectionService, BaseConfigurationService<IssueAreaConfig> configurationService) :
            base("PlatformDetectionWorker", TimeSpan.FromMinutes(3), false, logger)
        {
            _logger = logger;
            _detectionService = detectionService;
            _configurationService = configurationService;
            Start();
        }

        public override void Elapsed()
        {
            var config = _configurationService.Get();
            
            if (!config.AutoIpsEnabled)
            {
                return;
            }
            
            // Both lists are sorted by their text, so SequenceEqual compares them regardless of
            // the order they were found in. The detection call runs only once, because OrderBy
            // just defers sorting of the list it already returned.
            var lastAutoIps = config.GetParsedIps().OrderBy(ip => ip.ToString());
            var availableIps = _detectionService.GetPlatformIPList().OrderBy(ip => ip.ToString());

            // An empty result clears AutoIps; a later run that finds platforms fills the list
            // again.
            if (!availableIps.Any())
            {
                _logger.Warning("При проверке было обнаружено 0 доступных платформ");
                config.AutoIps = new List<string>();
            }
            else if (!lastAutoIps.SequenceEqual(availableIps))
            {
                _logger.Information("При проверке было обнаружено {PlatformsCount} доступных платформ", availableIps.Count());

                // Example: saved [a, b] and found [b, c] log a as missing and c as new, and
                // AutoIps becomes [b, c].
                var difference = lastAutoIps.Except(availableIps).ToList();

                if (difference != null && difference.Any())
                {
                    _logger.Warning("Не удалось найти в сети платформы: {Difference}", difference);
                }
            
                difference = availableIps.Except(lastAutoIps).ToList();
                if (difference != null && difference.Any())
                {
                    _logger.Warning("В сети удалось найти новые платформы: {Difference}", difference);
                }

                config.AutoIps = availableIps.Select(ip => ip.ToString()).ToList();
            }
            else
            {
                _logger.Information("При проверке было обнаружено {PlatformsCount} доступных платформ", availableIps.Count());
            }
            
            // The configuration is fetched again and saved only if AutoIpsEnabled is still true at
            // that point, since the search above can take several seconds.
            config = _configurationService.Get();
            if (config.AutoIpsEnabled)
            {
                _configurationService.Save(config);
            }
        }
    }
}
