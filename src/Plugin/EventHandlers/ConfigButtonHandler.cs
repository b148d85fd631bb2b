/*
 * Adds a button to the plugins menu when the handler is built, and opens the issue-area
 * configuration view when that button is pressed. The view manager that comes with the click is
 * passed to the view service. Errors raised while showing the view are logged and not rethrown.
 * The registration is held in a composite disposable, so disposing the handler disposes the button
 * subscription.
 */
using System;
using System.Reactive.Disposables;
using Plugin.Sdk.Attributes;
using Plugin.Sdk.Interfaces;
using Plugin.App.Interfaces;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using Serilog;

namespace Plugin.App.EventHandlers
{
    /// <inheritdoc />
    [Precreation]
    public sealed class ConfigButtonHandler : IEventsHandler
    {
        private readonly IDisposable _subscription;
        private readonly IOperationService _operations;
        private readonly ILogger _logger;
        private readonly IViewService _viewService;

        /// <inheritdoc />
        public ConfigButtonHandler(
            IOperationService operations,
            ILogger logger, 
            IViewService viewService)
        {
            _operations = operations;
            _logger = logger;
            _viewService = viewService;
            // The CompositeDisposable owns the handle returned by AddButtonToPluginsMenu, and
            // Dispose releases it.
            _subscription = new CompositeDisposable
            {
                _operations.AddButtonToPluginsMenu(
                    "Конфигурация плагина зон выдачи",
                    OpenConfigurator)
            };
        }

        /// <summary>
        /// The tuple carries a view manager and a receipt printer, and only the view manager
        /// (Item1) is used here.
        /// </summary>
        private void OpenConfigurator((IViewManager, IReceiptPrinter) arg)
        {
            try
            {
                _viewService.ShowIssueAreaConfiguration(arg.Item1);
            }
            catch (Exception ex)
            {
                // Catching here stops an exception from the configuration view from escaping the
                // menu callback.
                _logger.Error(ex, ex.Message);
            }
        }

        /// <inheritdoc />
        public void Dispose()
        {
            _subscription.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
