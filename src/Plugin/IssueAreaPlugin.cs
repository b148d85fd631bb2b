using System.IO;
using System.Linq;
using System.Reflection;
using Autofac;
using Client.IssueArea;
using Client.IssueArea.Interfaces;
using LazyCache;
using Plugin.App.Models;
using Plugin.App.Services;
using Plugin.App.Services.Configs;
using Plugin.Sdk.Attributes;
using Plugin.Sdk.Services;
using Resto.Front.Api;
using Resto.Front.Api.Attributes;
using Serilog;
#if NET48
using Plugin.App.Wpf.ViewModels;
using Plugin.App.Wpf.Views;
using Plugin.Sdk.Wpf.Services;
using ReactiveUI;
#endif

namespace Plugin.App
{
    /// <summary>
    /// Плагин зон выдачи. Касса создает его после проверки лицензии; он собирает контейнер и создает классы [Precreation]
    /// </summary>
    [PluginLicenseModuleId(GeneralConstantsService.PluginLicense)]
    public sealed class IssueAreaPlugin : IFrontPlugin
    {
        private readonly IContainer _container;

        #region .ctor

        /// <summary>
        /// .ctor
        /// </summary>
        public IssueAreaPlugin()
        {
            var constants = new GeneralConstantsService();
            var assembly = typeof(IssueAreaPlugin).Assembly;
            var precreationTypes = assembly.GetTypes().Where(t => t.GetCustomAttribute<PrecreationAttribute>() != null).ToList();

            var builder = new ContainerBuilder();
            builder.RegisterInstance(PluginContext.Operations).ExternallyOwned();
            builder.RegisterInstance(PluginContext.Notifications).ExternallyOwned();
            builder.RegisterInstance(PluginContext.Integration).ExternallyOwned();
            builder.RegisterInstance(PluginContext.Operations.AuthenticateByPin(constants.IikoUserPin));
            builder.RegisterInstance<ILogger>(new LoggerConfiguration()
                .WriteTo.File(Path.Combine(PluginContext.Integration.GetConfigsDirectoryPath(), "issue_area.log"))
                .CreateLogger());
            builder.RegisterInstance<IAppCache>(new CachingService());
            builder.RegisterAssemblyTypes(assembly)
                .Where(t => t.Name.EndsWith("Service"))
                .AsImplementedInterfaces()
                .SingleInstance();
            builder.RegisterType<IssueAreaConfigurationService>().As<BaseConfigurationService<IssueAreaConfig>>().SingleInstance();
            builder.RegisterType<PlatformClient>().As<IPlatformClient>().SingleInstance();
#if NET48
            builder.RegisterType<IssueAreaResourceService>().As<ResourceService>().SingleInstance();
            builder.RegisterType<IssueAreaConfiguratorViewModel>();
            builder.RegisterType<IssueAreaConfiguratorView>().As<IViewFor<IssueAreaConfiguratorViewModel>>();
#endif
            precreationTypes.ForEach(t => builder.RegisterType(t).SingleInstance());
            _container = builder.Build();

            precreationTypes.ForEach(t => _container.Resolve(t));
            _container.Resolve<ILogger>().Information("Плагин зон выдачи {Version} запущен", GeneralConstantsService.Version);
        }

        #endregion

        /// <inheritdoc />
        public void Dispose()
        {
            _container.Dispose();
        }
    }
}
