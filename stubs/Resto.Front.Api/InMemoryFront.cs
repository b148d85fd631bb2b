// Стенд кассы iikoFront в памяти: заказы, кухонные заказы и папка конфигов, которыми управляют тесты и пример.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Reflection;
using Resto.Front.Api.Attributes;
using Resto.Front.Api.Data.Kitchen;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.InMemory
{
    public sealed class InMemoryFront : IOperationService, INotificationService, IPluginIntegrationService
    {
        private readonly string _configsDirectoryPath;
        private readonly Dictionary<string, User> _users = new();
        private readonly Subject<EntityChangedEventArgs<IKitchenOrder>> _kitchenOrderChanged = new();
        private readonly List<Order> _orders = new();
        private readonly List<KitchenOrder> _kitchenOrders = new();

        public InMemoryFront(string configsDirectoryPath)
        {
            _configsDirectoryPath = configsDirectoryPath;
        }

        /// <summary>Кнопки, добавленные в меню плагинов</summary>
        public Dictionary<string, Action<(IViewManager vm, IReceiptPrinter printer)>> PluginsMenu { get; } = new();

        public IObservable<EntityChangedEventArgs<IKitchenOrder>> KitchenOrderChanged => _kitchenOrderChanged;

        /// <summary>Делает эту кассу контекстом плагина (PluginContext)</summary>
        public void AttachToPluginContext()
        {
            PluginContext.Operations = this;
            PluginContext.Notifications = this;
            PluginContext.Integration = this;
        }

        /// <summary>
        /// Загрузка плагина, как в iikoFront: плагин создается, только если сервер лицензий выдал его модуль
        /// </summary>
        public IFrontPlugin LoadPlugin(Type pluginType)
        {
            AttachToPluginContext();
            var moduleId = pluginType.GetCustomAttribute<PluginLicenseModuleIdAttribute>()?.ModuleId;
            // LicenseServer.IsGranted returns false for every module in this stub, so this branch
            // is always taken and LoadPlugin always throws without creating the plugin. In
            // iikoFront, a module granted by the licence lets the plugin load.
            if (moduleId is null || !LicenseServer.IsGranted(moduleId.Value))
            {
                throw new UnauthorizedAccessException($"Сервер лицензий отказал в модуле {moduleId}: плагин {pluginType.Name} не создан");
            }

            return (IFrontPlugin)Activator.CreateInstance(pluginType);
        }

        public void AddUser(string name, string pin, params string[] permissions) => _users.Add(pin, new User(name, permissions));

        public ICredentials AuthenticateByPin(string pin) =>
            _users.TryGetValue(pin ?? string.Empty, out var user) ? user : throw new UnauthorizedAccessException("Неверный PIN");

        public bool CheckPermission(ICredentials credentials, string permissionCode) =>
            credentials is User user && _users.ContainsValue(user) && user.Permissions.Contains(permissionCode);

        public Order AddOrder(int number, OrderServiceTypes serviceType)
        {
            var order = new Order(number, serviceType);
            lock (_orders)
            {
                _orders.Add(order);
            }

            return order;
        }

        public KitchenOrder AddKitchenOrder(IOrder order, int itemCount)
        {
            var kitchenOrder = new KitchenOrder(order.Id, itemCount);
            lock (_orders)
            {
                _kitchenOrders.Add(kitchenOrder);
            }

            _kitchenOrderChanged.OnNext(new(kitchenOrder, EntityEventType.Created));
            return kitchenOrder;
        }

        /// <summary>Отмечает первые itemCount блюд приготовленными в момент completeTime (локальное время кассы)</summary>
        public void Cook(KitchenOrder kitchenOrder, DateTime completeTime, int itemCount = int.MaxValue)
        {
            lock (_orders)
            {
                foreach (var item in kitchenOrder.Items.Take(itemCount).Cast<KitchenOrderItem>())
                {
                    item.ProcessingStatus = KitchenOrderItemProcessingStatus.Processed;
                    item.ProcessingCompleteTime = completeTime;
                }
            }

            _kitchenOrderChanged.OnNext(new(kitchenOrder, EntityEventType.Updated));
        }

        public IDisposable AddButtonToPluginsMenu(string caption, Action<(IViewManager vm, IReceiptPrinter printer)> callback)
        {
            PluginsMenu.Add(caption, callback);
            return Disposable.Create(() => PluginsMenu.Remove(caption));
        }

        public IReadOnlyList<IOrder> GetOrders()
        {
            lock (_orders)
            {
                return _orders.ToList();
            }
        }

        /// <summary>
        /// This stub ignores includeDeleted and returns every order whose service type is not
        /// Common; no order is ever deleted here.
        /// </summary>
        public IReadOnlyList<IDeliveryOrder> GetDeliveryOrders(bool includeDeleted)
        {
            lock (_orders)
            {
                return _orders.Where(o => o.OrderType.OrderServiceType != OrderServiceTypes.Common).ToList();
            }
        }

        public IReadOnlyList<IKitchenOrder> GetKitchenOrders()
        {
            lock (_orders)
            {
                return _kitchenOrders.ToList();
            }
        }

        public void PayOrder(ICredentials credentials, IOrder order)
        {
            if (!_users.ContainsValue(credentials as User))
            {
                throw new UnauthorizedAccessException("Нет прав на оплату заказа");
            }

            lock (_orders)
            {
                var paid = (Order)order;
                if (paid.DeliveryStatus >= DeliveryStatus.Closed)
                {
                    throw new InvalidOperationException($"Заказ {order.Number} уже закрыт");
                }

                paid.DeliveryStatus = DeliveryStatus.Closed;
            }
        }

        public string GetConfigsDirectoryPath() => _configsDirectoryPath;
    }

    public sealed record User(string Name, string[] Permissions) : ICredentials;

    /// <summary>Стенд сервера лицензий iiko: отказывает всегда</summary>
    internal static class LicenseServer
    {
        public static bool IsGranted(int moduleId) => false;
    }

    public sealed class Order : IDeliveryOrder
    {
        public Order(int number, OrderServiceTypes serviceType)
        {
            Number = number;
            OrderType = new OrderType(serviceType);
        }

        public Guid Id { get; } = Guid.NewGuid();
        public int Number { get; }
        public IOrderType OrderType { get; }
        public DeliveryStatus DeliveryStatus { get; internal set; } = DeliveryStatus.New;
    }

    public sealed record OrderType(OrderServiceTypes OrderServiceType) : IOrderType;

    public sealed class KitchenOrder : IKitchenOrder
    {
        public KitchenOrder(Guid baseOrderId, int itemCount)
        {
            BaseOrderId = baseOrderId;
            Items = Enumerable.Range(0, itemCount).Select(_ => new KitchenOrderItem()).ToList();
        }

        public Guid BaseOrderId { get; }
        public IReadOnlyList<IKitchenOrderItem> Items { get; }
    }

    public sealed class KitchenOrderItem : IKitchenOrderItem
    {
        public KitchenOrderItemProcessingStatus ProcessingStatus { get; internal set; } = KitchenOrderItemProcessingStatus.Processing;
        public DateTime? ProcessingCompleteTime { get; internal set; }
    }
}
