/*
 * Opens the issue area configuration dialog only when the given view manager passes the admin
 * permission check, and shows an error notification otherwise.
 */
using Autofac;
using Plugin.App.Interfaces;
using Plugin.Sdk.Wpf.Enums;
using Plugin.Sdk.Wpf.Extensions;
using Plugin.Sdk.Wpf.Helpers;
using Plugin.Sdk.Wpf.Interfaces;
using Plugin.App.Wpf.ViewModels;
using Resto.Front.Api.UI;

namespace Plugin.App.Services
{
    /// <inheritdoc cref="IViewService"/>
    public class ViewService : IViewService
    {
        private readonly IDialogService _dialogService;

        #region .ctor

        /// <summary>
        /// .ctor
        /// </summary>
        public ViewService(IDialogService dialogService)
        {
            _dialogService = dialogService;
        }

        #endregion
        
        /// <inheritdoc />
        public void ShowIssueAreaConfiguration(IViewManager viewManager)
        {
            if (viewManager.CheckAdminPermission())
            {
                // The configurator runs in a new process on the primary screen; Autofac's
                // NamedParameter binds by name, so "viewManager" must match the view model's
                // constructor parameter.
                _dialogService.ShowDialog<IssueAreaConfiguratorViewModel>(
                    ProcessAttachingType.NewProcess,
                    ScreenHelper.GetPrimaryScreen(),
                    new NamedParameter("viewManager", viewManager));
            }
            else
            {
                // Users without permission see an error with a back button, asking for an
                // administrator's PIN before data can be saved.
                _dialogService.ShowNotification("Ошибка",
                    "Для сохранения данных необходимо использовать пин код пользователя с правами администратора.", "Назад");
            }
        }
    }
}
