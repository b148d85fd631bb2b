/*
 * Closes a pickup order automatically once its kitchen work is done. TryCloseOrder parses the
 * order number, finds the matching delivery order and its kitchen order, and pays the order with
 * the injected credentials only if every guard passes. Each failed guard, and each payment error,
 * returns false; true means PayOrder completed.
 */
using System.Linq;
using Plugin.App.Interfaces;
using Resto.Front.Api;
using Resto.Front.Api.Data.Kitchen;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Security;
using Serilog;
using System;

namespace Plugin.App.Services
{
    public sealed class OrderCloseService : IOrderCloseService
    {
        private readonly IOperationService _operationService;
        private readonly ICredentials _credentials;
        private readonly ILogger _logger; 

        public OrderCloseService(IOperationService operationService, ICredentials credentials, ILogger logger)
        {
            _operationService = operationService;
            _credentials = credentials;
            _logger = logger;
        }
        
        /// <summary>
        /// Проверяет, является ли заказ с номером orderNumber заказом самовывоза и закрывает его, если все готово
        /// </summary>
        /// <param name="orderNumberStr">Номер заказа</param>
        public bool TryCloseOrder(string orderNumberStr)
        {
            // Non-numeric input such as "A12" stops here, while "0042" parses to 42.
            if (!int.TryParse(orderNumberStr, out int orderNumber))
            {
                return false;
            }
            
            var order = _operationService.GetDeliveryOrders(false).FirstOrDefault(o => o.Number == orderNumber);
            // Only the first delivery order with that number is used, and orders whose
            // DeliveryStatus value is 5 or above are left alone.
            if (order is null || (int)order.DeliveryStatus >= 5)
            {
                return false;
            }
            
            // A null OrderType yields null here, which differs from DeliveryPickUp, so such orders
            // are not closed.
            if (order.OrderType?.OrderServiceType != OrderServiceTypes.DeliveryPickUp)
            {
                return false;
            }
            
            var kitchenOrder = _operationService.GetKitchenOrders().FirstOrDefault(ko => ko.BaseOrderId == order.Id);
            if (kitchenOrder is null)
            {
                return false;
            }

            // Any item below Processed blocks closing, while a kitchen order with no items passes
            // this check.
            if (kitchenOrder.Items.Any(i => i.ProcessingStatus < KitchenOrderItemProcessingStatus.Processed)) // проверяем, что все блюда готовы
            {
                return false;
            }

            try
            {
                // Paying through IOperationService is what closes the order; failures are logged
                // and reported as false.
                _operationService.PayOrder(_credentials, order);
                _logger.Information("Заказ {OrderNumber} был автоматически закрыт", orderNumber);
                return true;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "При закрытии заказа самовывоза {OrderNumber} произошла ошибка: {ErrorMessage}", orderNumber, ex.Message);
                return false;
            }
        }
    }
}
