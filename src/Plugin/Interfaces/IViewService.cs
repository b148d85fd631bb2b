using Resto.Front.Api.UI;

namespace Plugin.App.Interfaces
{
    /// <summary>
    /// Сервис окон плагина
    /// </summary>
    public interface IViewService
    {
        /// <summary>
        /// Открывает конфигуратор зон выдачи после проверки прав администратора
        /// </summary>
        /// <param name="viewManager">Менеджер окон кассы</param>
        void ShowIssueAreaConfiguration(IViewManager viewManager);
    }
}
