/*
 * Watches the cash desk's kitchen order notifications and, for each newly created kitchen order,
 * finds its parent order. It reserves a platform under that order's number when the current config
 * enables issuing for the order's kind, hall or delivery. The subscription is made in the
 * constructor and held until Dispose. Errors while handling are logged rather than rethrown, so
 * they never reach the Rx pipeline and end the subscription.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using Plugin.Sdk.Attributes;
using Plugin.Sdk.Interfaces;
using Plugin.Sdk.Services;
using Resto.Front.Api;
using Resto.Front.Api.Data.Kitchen;
using Resto.Front.Api.Data.Orders;
using Serilog;

namespace Plugin.App.EventHandlers
{
    /// <summary>
    /// Резервирует платформу заказом, когда по нему создан кухонный заказ, если выдача для зала или доставки включена
    /// </summary>
    [Precreation]
    public sealed class KitchenOrderHandler : IEventsHandler
    {
        private readonly IDisposable _subscription;
        private readonly IOperationService _operations;
        private readonly BaseConfigurationService<IssueAreaConfig> _configurationService;
        private readonly IReserveManagementService _reserveManagementService;
        private readonly ILogger _logger;

        /// <summary>
        /// .ctor
        /// </summary>
        public KitchenOrderHandler(
            INotificationService notifications,
            IOperationService operations,
            BaseConfigurationService<IssueAreaConfig> configurationService,
            IReserveManagementService reserveManagementService,
            ILogger logger)
        {
            _operations = operations;
            _configurationService = configurationService;
            _reserveManagementService = reserveManagementService;
            _logger = logger;
            // Only Created events pass, so updates such as cooking progress never trigger a
            // reservation here.
            _subscription = notifications.KitchenOrderChanged
                .Where(e => e.EventType == EntityEventType.Created)
                .Subscribe(e => OnKitchenOrderCreated(e.Entity));
        }

        private void OnKitchenOrderCreated(IKitchenOrder kitchenOrder)
        {
            try
            {
                // The parent is found by matching Id to BaseOrderId in a snapshot of the current
                // orders; if none matches, the kitchen order is skipped without logging.
                var order = _operations.GetOrders().FirstOrDefault(o => o.Id == kitchenOrder.BaseOrderId);
                if (order is null)
                {
                    return;
                }

                var config = _configurationService.Get();
                // An order with no OrderType counts as a hall order, and any service type other
                // than Common counts as delivery.
                var isDelivery = order.OrderType != null && order.OrderType.OrderServiceType != OrderServiceTypes.Common;
                // For example, a delivery order with DeliveryEnabled false and HallEnabled true
                // gets no reservation, while a hall order under the same config does.
                if (isDelivery ? config.DeliveryEnabled : config.HallEnabled)
                {
                    var orderNumber = order.Number.ToString();
                    // The number's text is passed as both arguments, so order 42 calls
                    // SetReserve("42", "42").
                    _reserveManagementService.SetReserve(orderNumber, orderNumber);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "При резервировании платформы для кухонного заказа возникла ошибка: {ErrorMessage}", ex.Message);
            }
        }

        /// <inheritdoc />
        public void Dispose()
        {
            _subscription.Dispose();
        }
    }
}
