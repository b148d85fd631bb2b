using System.Windows;
using System.Windows.Media;

namespace Plugin.Sdk.Wpf.Services
{
    /// <summary>
    /// Ресурсы окон плагина: кисти светлой или темной темы
    /// </summary>
    public abstract class ResourceService
    {
        /// <summary>
        /// Кисти BackgroundBrush, ForegroundBrush и AccentBrush
        /// </summary>
        public ResourceDictionary Resources { get; } = new();

        /// <summary>
        /// Темная тема
        /// </summary>
        protected abstract bool IsDarkTheme { get; }

        /// <summary>
        /// Заполняет кисти по теме
        /// </summary>
        public void Load()
        {
            var dark = Color.FromRgb(0x21, 0x21, 0x21);
            AddBrush("BackgroundBrush", IsDarkTheme ? dark : Colors.White);
            AddBrush("ForegroundBrush", IsDarkTheme ? Colors.White : dark);
            AddBrush("AccentBrush", Color.FromRgb(0xFF, 0xC1, 0x07));
        }

        private void AddBrush(string key, Color color)
        {
            var brush = new SolidColorBrush(color);
            brush.Freeze(); // окна плагина живут в своих потоках
            Resources[key] = brush;
        }
    }
}
