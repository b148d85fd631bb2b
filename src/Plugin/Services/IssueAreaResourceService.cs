using Plugin.Sdk.Wpf.Services;

namespace Plugin.App.Services
{
    /// <summary>
    /// Сервис информации о ресурсах
    /// </summary>
    public class IssueAreaResourceService : ResourceService
    {
        /// <summary>
        /// .ctor. Обязательно вызвать Load()
        /// </summary>
        public IssueAreaResourceService()
        {
            Load();
        }
        
        /// <inheritdoc />
        protected override bool IsDarkTheme => false;
    }
}
