using System;
using System.IO;
using LazyCache;
using LazyCache.Providers;
using Microsoft.Extensions.Caching.Memory;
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
        public static InMemoryFront NewFront() =>
            new(Directory.CreateTempSubdirectory("issue-area-").FullName);

        /// <summary>
        /// Сервис настроек со своим кэшем, как после нового запуска кассы
        /// </summary>
        public static IssueAreaConfigurationService NewConfigService(InMemoryFront front) =>
            new(front, new CachingService(new MemoryCacheProvider(new MemoryCache(new MemoryCacheOptions()))), Log.Logger);
    }
}
