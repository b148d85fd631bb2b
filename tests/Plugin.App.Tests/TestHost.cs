/*
 * Builds what the tests need over an in-memory front: a front in its own temporary folder with a
 * user holding the plugin PIN, configuration services with a fresh cache, and the services used to
 * reserve platforms. The PIN is read once and shared, so the services that authenticate by it work
 * only on fronts made by NewFront. The overload that takes addresses saves a config with hall and
 * delivery enabled before returning it.
 */
using System.Collections.Generic;
using System.IO;
using Client.IssueArea;
using LazyCache;
using LazyCache.Providers;
using Microsoft.Extensions.Caching.Memory;
using Plugin.App.Models;
using Plugin.App.Services;
using Plugin.App.Services.Configs;
using Resto.Front.Api.InMemory;
using Serilog;

namespace Plugin.App.Tests
{
    /// <summary>
    /// Касса в памяти над своей временной папкой конфигов
    /// </summary>
    public static class TestHost
    {
        private static readonly string _pluginPin = new GeneralConstantsService().IikoUserPin;

        /// <summary>
        /// Касса, знающая пользователя плагина
        /// </summary>
        public static InMemoryFront NewFront()
        {
            // Each call makes a new temp subdirectory, which keeps each front's config files apart
            // from those of other tests.
            var front = new InMemoryFront(Directory.CreateTempSubdirectory("issue-area-").FullName);
            front.AddUser("Плагин", _pluginPin);
            return front;
        }

        public static OrderCloseService NewOrderCloseService(InMemoryFront front) =>
            new(front, front.AuthenticateByPin(_pluginPin), Log.Logger);

        /// <summary>
        /// Сервис настроек со своим кэшем, как после нового запуска кассы
        /// </summary>
        public static IssueAreaConfigurationService NewConfigService(InMemoryFront front) =>
            new(front, new CachingService(new MemoryCacheProvider(new MemoryCache(new MemoryCacheOptions()))), Log.Logger);

        /// <summary>
        /// Сервис настроек, в которых сохранены заданные вручную адреса платформ
        /// </summary>
        public static IssueAreaConfigurationService NewConfigService(InMemoryFront front, params string[] manualIps)
        {
            var service = NewConfigService(front);
            // AutoIps is empty, so the given addresses are the only ones stored.
            service.Save(new IssueAreaConfig
            {
                HallEnabled = true, DeliveryEnabled = true, ManualIps = new List<string>(manualIps), AutoIps = new List<string>()
            });
            return service;
        }

        public static CommunicationService NewCommunication() => new(new PlatformClient(Log.Logger), Log.Logger);

        /// <summary>
        /// Each call makes its own communication client and order-close service, and only the
        /// config service is shared with the caller.
        /// </summary>
        public static ReserveManagementService NewReserveService(InMemoryFront front, IssueAreaConfigurationService config) =>
            new(config, NewCommunication(), NewOrderCloseService(front), front, Log.Logger);
    }
}
