using System.Windows;
using ReactiveUI;

namespace Plugin.Sdk.Wpf.ViewModels
{
    /// <summary>
    /// Экран окна диалога: его маршрутизатор и само окно
    /// </summary>
    public sealed class AppRouterScreen : IScreen
    {
        /// <summary>
        /// .ctor
        /// </summary>
        public AppRouterScreen(Window view)
        {
            View = view;
        }

        /// <inheritdoc />
        public RoutingState Router { get; } = new();

        /// <summary>
        /// Окно диалога
        /// </summary>
        public Window View { get; }
    }
}
