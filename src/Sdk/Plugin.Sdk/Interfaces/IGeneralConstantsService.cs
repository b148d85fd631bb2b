namespace Plugin.Sdk.Interfaces
{
    /// <summary>
    /// Константы сборки плагина
    /// </summary>
    public interface IGeneralConstantsService
    {
        /// <summary>
        /// ID модуля лицензии плагина в iikoFront
        /// </summary>
        int PluginLicenseModuleId { get; }

        /// <summary>
        /// PIN пользователя iiko, от имени которого плагин выполняет операции
        /// </summary>
        string IikoUserPin { get; }

        /// <summary>
        /// Версия релиза
        /// </summary>
        string ReleaseVersion { get; }

        /// <summary>
        /// DSN Sentry
        /// </summary>
        string SentryDsn { get; }

        /// <summary>
        /// Адрес ELK
        /// </summary>
        string ElkUrl { get; }

        /// <summary>
        /// Имя проекта
        /// </summary>
        string ProjectName { get; }

        /// <summary>
        /// Тип релиза
        /// </summary>
        string ReleaseType { get; }
    }
}
