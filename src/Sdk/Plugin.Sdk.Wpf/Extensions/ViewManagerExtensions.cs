using System;
using Resto.Front.Api;
using Resto.Front.Api.UI;

namespace Plugin.Sdk.Wpf.Extensions
{
    /// <summary>
    /// Расширения менеджера окон кассы
    /// </summary>
    public static class ViewManagerExtensions
    {
        /// <summary>
        /// Код права администратора
        /// </summary>
        public const string AdminPermission = "ADMIN";

        /// <summary>
        /// Запрашивает PIN и проверяет, что касса узнает по нему пользователя с правом администратора
        /// </summary>
        public static bool CheckAdminPermission(this IViewManager viewManager)
        {
            var pin = viewManager.ShowPinDialog("Введите PIN администратора");
            if (string.IsNullOrEmpty(pin))
            {
                return false;
            }

            try
            {
                var operations = PluginContext.Operations;
                return operations.CheckPermission(operations.AuthenticateByPin(pin), AdminPermission);
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }
    }
}
