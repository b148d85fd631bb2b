using Plugin.Sdk.Interfaces;


namespace Plugin.App.Services
{
    /// <summary>
    /// Класс содержит константы используемые в сборке плагина.
    /// Для доступа к константам тосновой сборки используйте прямое обращение к классу.
    /// Например: BuildConfiguration.PluginFolderName
    /// </summary>
    public sealed class GeneralConstantsService : IGeneralConstantsService
    {
        /// <summary>
        /// Версия плагина. Используйте значения из гугл документа.
        /// </summary>
        public const string Version = "0.6.1.37";
        
        /// <summary>
        /// ID лицензии плагина.
        /// </summary>
        public const int PluginLicense = 21016318;
        
        /// <inheritdoc />
        public int PluginLicenseModuleId => PluginLicense;

        /// <inheritdoc />
        public string IikoUserPin => "USER_PIN_PLACEHOLDER";

        /// <inheritdoc />
        public string ReleaseVersion => Version;
        
        /// <inheritdoc />
        public string SentryDsn => "https://SENTRY_KEY_PLACEHOLDER@sentry.example/95";

        /// <inheritdoc />
        public string ElkUrl => "https://logs.example";

        /// <inheritdoc />
        public string ProjectName => "iiko-issue-area";
        
        /// <inheritdoc />
        public string ReleaseType => "dev";
    }
}
