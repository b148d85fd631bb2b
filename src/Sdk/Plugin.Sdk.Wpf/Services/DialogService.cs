/*
 * Shows plugin windows modally, each built and run on a new STA thread with the plugin's theme
 * brushes merged in, while the caller blocks until the window closes. ShowDialog fills a
 * borderless window covering the given screen rectangle with a view and view model resolved from
 * the Autofac scope, and hands the view model an AppRouterScreen for that window. ShowNotification
 * builds a plain window with a title, a message and a button that closes it. An exception on the
 * window thread is carried back and rethrown on the calling thread.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Autofac;
using Autofac.Core;
using Plugin.Sdk.Wpf.Enums;
using Plugin.Sdk.Wpf.Interfaces;
using Plugin.Sdk.Wpf.ViewModels;
using ReactiveUI;

namespace Plugin.Sdk.Wpf.Services
{
    /// <inheritdoc />
    public sealed class DialogService : IDialogService
    {
        private readonly ILifetimeScope _scope;
        private readonly ResourceService _resourceService;

        #region .ctor

        /// <summary>
        /// .ctor
        /// </summary>
        public DialogService(ILifetimeScope scope, ResourceService resourceService)
        {
            _scope = scope;
            _resourceService = resourceService;
        }

        #endregion

        /// <inheritdoc />
        public void ShowDialog<TViewModel>(ProcessAttachingType attachingType, Rect screen, params Parameter[] parameters)
            where TViewModel : class
        {
            ShowWindow(() =>
            {
                var window = new Window
                {
                    WindowStyle = WindowStyle.None,
                    Left = screen.Left,
                    Top = screen.Top,
                    Width = screen.Width,
                    Height = screen.Height
                };
                var hostScreen = new AppRouterScreen(window);
                var view = _scope.Resolve<IViewFor<TViewModel>>();
                // The extra TypedParameter lets the view model take an IScreen constructor
                // argument bound to this window, alongside any parameters the caller passed.
                view.ViewModel = _scope.Resolve<TViewModel>(parameters.Append(TypedParameter.From<IScreen>(hostScreen)));
                window.Content = view;
                return window;
            });
        }

        /// <inheritdoc />
        public void ShowNotification(string title, string message, string buttonText)
        {
            ShowWindow(() =>
            {
                var window = new Window
                {
                    Title = title,
                    SizeToContent = SizeToContent.WidthAndHeight,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                    Topmost = true
                };
                var button = new Button { Content = buttonText, Margin = new Thickness(20), Padding = new Thickness(20, 8, 20, 8) };
                // Closing the window ends ShowDialog on the window thread, which lets the waiting
                // caller continue.
                button.Click += (_, _) => window.Close();
                var panel = new StackPanel { MaxWidth = 480 };
                panel.Children.Add(new TextBlock { Text = title, FontWeight = FontWeights.Bold, Margin = new Thickness(20, 20, 20, 0) });
                panel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(20, 10, 20, 0) });
                panel.Children.Add(button);
                window.Content = panel;
                return window;
            });
        }

        /// <summary>
        /// Создает окно в собственном STA-потоке, показывает его с ресурсами плагина и ждет закрытия
        /// </summary>
        private void ShowWindow(Func<Window> createWindow)
        {
            // Written only on the window thread and read after Join, which makes the write visible
            // to the caller.
            Exception error = null;
            var thread = new Thread(() =>
            {
                try
                {
                    var window = createWindow();
                    // Merging gives the window the theme brushes. Those brushes are frozen, which
                    // is what lets this thread use brushes created on another one.
                    window.Resources.MergedDictionaries.Add(_resourceService.Resources);
                    // A dynamic reference, so BackgroundBrush is looked up through the merged
                    // dictionary rather than copied once when the reference is set.
                    window.SetResourceReference(Control.BackgroundProperty, "BackgroundBrush");
                    window.ShowDialog();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
            });
            // WPF windows require an STA thread. On a default MTA thread, creating the Window
            // would throw and the error would be rethrown below.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Join blocks the caller for as long as the window is open, so both public methods
            // return only after the window closes.
            thread.Join();

            if (error != null)
            {
                // The original exception, with its window-thread stack, stays available as
                // InnerException.
                throw new InvalidOperationException(error.Message, error);
            }
        }
    }
}
