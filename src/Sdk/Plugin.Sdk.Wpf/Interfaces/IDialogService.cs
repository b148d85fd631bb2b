using System.Windows;
using Autofac.Core;
using Plugin.Sdk.Wpf.Enums;

namespace Plugin.Sdk.Wpf.Interfaces
{
    /// <summary>
    /// Сервис диалогов плагина
    /// </summary>
    public interface IDialogService
    {
        /// <summary>
        /// Показывает представление модели TViewModel в окне на заданном экране и ждет закрытия окна
        /// </summary>
        /// <param name="attachingType">Как окно привязывается к процессу кассы</param>
        /// <param name="screen">Область экрана для окна</param>
        /// <param name="parameters">Параметры конструктора модели представления</param>
        void ShowDialog<TViewModel>(ProcessAttachingType attachingType, Rect screen, params Parameter[] parameters)
            where TViewModel : class;

        /// <summary>
        /// Показывает уведомление с одной закрывающей его кнопкой и ждет закрытия
        /// </summary>
        void ShowNotification(string title, string message, string buttonText);
    }
}
