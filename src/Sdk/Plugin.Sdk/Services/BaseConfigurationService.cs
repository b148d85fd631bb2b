using System;
using System.IO;
using System.Xml.Serialization;
using LazyCache;
using Resto.Front.Api;
using Serilog;

namespace Plugin.Sdk.Services
{
    /// <summary>
    /// Базовый сервис настроек плагина: XML-файл в папке конфигов кассы, закэшированный одним экземпляром
    /// </summary>
    /// <typeparam name="T">Тип настроек</typeparam>
    public abstract class BaseConfigurationService<T> where T : class
    {
        private static readonly XmlSerializer _serializer = new(typeof(T));

        private readonly IPluginIntegrationService _integrationService;
        private readonly IAppCache _appCache;
        private readonly ILogger _logger;

        #region .ctor

        /// <summary>
        /// .ctor
        /// </summary>
        protected BaseConfigurationService(IPluginIntegrationService integrationService, IAppCache appCache, ILogger logger)
        {
            _integrationService = integrationService;
            _appCache = appCache;
            _logger = logger;
        }

        #endregion

        /// <summary>
        /// Имя базового файла настроек, читаемого при отсутствии основного
        /// </summary>
        protected abstract string BaseConfigFileName { get; }

        /// <summary>
        /// Имя основного файла настроек
        /// </summary>
        protected abstract string ConfigFileName { get; }

        /// <summary>
        /// Настройки по умолчанию, когда нет ни основного, ни базового файла
        /// </summary>
        protected abstract T GetDefaultConfig();

        /// <summary>
        /// Возвращает закэшированные настройки, при первом обращении читая их из файла
        /// </summary>
        public T Get() => _appCache.GetOrAdd(ConfigPath, Load, DateTimeOffset.MaxValue);

        /// <summary>
        /// Сохраняет настройки в основной файл и делает их закэшированным экземпляром
        /// </summary>
        public void Save(T config)
        {
            Directory.CreateDirectory(_integrationService.GetConfigsDirectoryPath());
            using (var stream = File.Create(ConfigPath))
            {
                _serializer.Serialize(stream, config);
            }

            _appCache.Add(ConfigPath, config, DateTimeOffset.MaxValue);
            _logger.Information("Настройки сохранены в {ConfigPath}", ConfigPath);
        }

        private string ConfigPath => GetPath(ConfigFileName);

        private string GetPath(string fileName) => Path.Combine(_integrationService.GetConfigsDirectoryPath(), fileName);

        private T Load()
        {
            foreach (var path in new[] { ConfigPath, GetPath(BaseConfigFileName) })
            {
                if (File.Exists(path))
                {
                    _logger.Information("Настройки прочитаны из {ConfigPath}", path);
                    using var stream = File.OpenRead(path);
                    return (T)_serializer.Deserialize(stream);
                }
            }

            _logger.Information("Файлы настроек не найдены, используются настройки по умолчанию");
            return GetDefaultConfig();
        }
    }
}
