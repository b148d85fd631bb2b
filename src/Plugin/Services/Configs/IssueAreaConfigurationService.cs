using Plugin.App.Models;
using Plugin.Sdk.Services;
using LazyCache;
using Resto.Front.Api;
using Serilog;

namespace Plugin.App.Services.Configs
{
    /// <inheritdoc />
    public sealed class IssueAreaConfigurationService : BaseConfigurationService<IssueAreaConfig>
    {
        /// <inheritdoc />
        public IssueAreaConfigurationService(
            IPluginIntegrationService integrationService,
            IAppCache appCache,
            ILogger logger)
            : base(integrationService, appCache, logger)
        {
        }

        /// <inheritdoc />
        protected override string BaseConfigFileName => "base.issue_area_config.xml";
        
        /// <inheritdoc />
        protected override string ConfigFileName => "issue_area_config.xml";
        
        /// <inheritdoc />
        protected override IssueAreaConfig GetDefaultConfig() =>
            new()
            {
                HallEnabled = true,
                DeliveryEnabled = true,
                AutoIpsEnabled = false,
                ManualIps = new(),
                AutoIps = new()
            };
    }
}
