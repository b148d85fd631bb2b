// Стенд API хоста iikoFront (Resto.Front.Api): только члены, которые вызывает плагин.
// Настоящий API поставляется с кассой iikoFront и здесь недоступен.
using System;
using System.Collections.Generic;
using Resto.Front.Api.Data.Kitchen;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
    /// <summary>Операции кассы</summary>
    public interface IOperationService
    {
        IDisposable AddButtonToPluginsMenu(string caption, Action<(IViewManager vm, IReceiptPrinter printer)> callback);
        IReadOnlyList<IOrder> GetOrders();
        IReadOnlyList<IDeliveryOrder> GetDeliveryOrders(bool includeDeleted);
        IReadOnlyList<IKitchenOrder> GetKitchenOrders();
        void PayOrder(ICredentials credentials, IOrder order);
        ICredentials AuthenticateByPin(string pin);
        bool CheckPermission(ICredentials credentials, string permissionCode);
    }

    /// <summary>События кассы</summary>
    public interface INotificationService
    {
        IObservable<EntityChangedEventArgs<IKitchenOrder>> KitchenOrderChanged { get; }
    }

    public enum EntityEventType
    {
        Created,
        Updated
    }

    public sealed record EntityChangedEventArgs<T>(T Entity, EntityEventType EventType);

    /// <summary>Плагин кассы; касса создает его после проверки лицензии и вызывает Dispose при выгрузке</summary>
    public interface IFrontPlugin : IDisposable
    {
    }

    /// <summary>Сервисы кассы, доступные плагину; их задает касса до создания плагина</summary>
    public static class PluginContext
    {
        public static IOperationService Operations { get; internal set; }
        public static INotificationService Notifications { get; internal set; }
        public static IPluginIntegrationService Integration { get; internal set; }
    }

    /// <summary>Связь плагина с кассой</summary>
    public interface IPluginIntegrationService
    {
        string GetConfigsDirectoryPath();
    }
}

namespace Resto.Front.Api.Attributes
{
    /// <summary>ID модуля лицензии, без которого касса не создает плагин</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginLicenseModuleIdAttribute : Attribute
    {
        public PluginLicenseModuleIdAttribute(int moduleId) => ModuleId = moduleId;

        public int ModuleId { get; }
    }
}

namespace Resto.Front.Api.Data.Security
{
    /// <summary>Права пользователя, от имени которого выполняется операция</summary>
    public interface ICredentials
    {
    }
}

namespace Resto.Front.Api.UI
{
    /// <summary>Менеджер окон кассы</summary>
    public interface IViewManager
    {
        /// <summary>Спрашивает PIN; null, если пользователь отказался</summary>
        string ShowPinDialog(string title);
    }

    /// <summary>Принтер чеков</summary>
    public interface IReceiptPrinter
    {
    }
}

namespace Resto.Front.Api.Data.Orders
{
    public interface IOrder
    {
        Guid Id { get; }
        int Number { get; }
        IOrderType OrderType { get; }
    }

    public interface IDeliveryOrder : IOrder
    {
        DeliveryStatus DeliveryStatus { get; }
    }

    public interface IOrderType
    {
        OrderServiceTypes OrderServiceType { get; }
    }

    public enum OrderServiceTypes
    {
        Common,
        DeliveryByCourier,
        DeliveryPickUp
    }

    /// <summary>Статус доставки; Closed и Cancelled — конечные</summary>
    public enum DeliveryStatus
    {
        Unconfirmed = 0,
        New = 1,
        Waiting = 2,
        OnWay = 3,
        Delivered = 4,
        Closed = 5,
        Cancelled = 6
    }
}

namespace Resto.Front.Api.Data.Kitchen
{
    public interface IKitchenOrder
    {
        Guid BaseOrderId { get; }
        IReadOnlyList<IKitchenOrderItem> Items { get; }
    }

    public interface IKitchenOrderItem
    {
        KitchenOrderItemProcessingStatus ProcessingStatus { get; }
        DateTime? ProcessingCompleteTime { get; }
    }

    /// <summary>Статус приготовления; состояния до Processed меньше него</summary>
    public enum KitchenOrderItemProcessingStatus
    {
        Idle,
        Processing,
        Processed
    }
}
