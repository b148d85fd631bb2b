using System.Windows;

namespace Plugin.Sdk.Wpf.Helpers
{
    /// <summary>
    /// Сведения об экранах кассы
    /// </summary>
    public static class ScreenHelper
    {
        /// <summary>
        /// Рабочая область основного экрана
        /// </summary>
        public static Rect GetPrimaryScreen() => SystemParameters.WorkArea;
    }
}
