using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using Plugin.Sdk.Services;
using Plugin.App.Extensions;
using Client.IssueArea.Enums;
using Client.IssueArea.Models;
using Resto.Front.Api;
using Serilog;

namespace Plugin.App.Services
{
    /// <inheritdoc />
    public sealed class ReserveManagementService : IReserveManagementService
    {
        private readonly BaseConfigurationService<IssueAreaConfig> _configurationService;
        private readonly ICommunicationService _communicationService;
        private readonly IOrderCloseService _orderCloseService;

        /// <summary>
        /// The queue and activation-time dictionary are static, so every instance shares them. The
        /// queue also serves as the lock object for SetReserve and RefreshReserves.
        /// </summary>
        private readonly IOperationService _operationService;

        /// <summary>
        /// Очередь на резервирование платформ
        /// </summary>
        private static readonly Queue<PlatformContent> _queue = new();

        /// <summary>
        /// Словарь Ip адресов и времени их последней активации
        /// </summary>
        private static readonly Dictionary<IPAddress, DateTime> _lastActivationTimes = new();

        private readonly ILogger _logger;

        /// <summary>
        /// Счетчик, который отслеживает кол-во проходов очистки, после прохода 80, очередь очищается
        /// </summary>
        private int noConnectionCounter;

        /// <summary>
        /// .ctor
        /// </summary>
        public ReserveManagementService(
            BaseConfigurationService<IssueAreaConfig> configurationService,
            ICommunicationService communicationService,
            IOrderCloseService orderCloseService,
            IOperationService operationService,
            ILogger logger)
        {
            _configurationService = configurationService;
            _communicationService = communicationService;
            _orderCloseService = orderCloseService;
            _operationService = operationService;
            _logger = logger;
            noConnectionCounter = 0;
        }

        /// <inheritdoc />
        public void SetReserve(string orderNumber, string text)
        {
            // The lock is held across network calls, so SetReserve and RefreshReserves never
            // interleave their queue changes.
            lock (_queue)
            {
                // Проверяем наличие заказа в очереди
                if (_queue.Any(x => x.OrderNumber == orderNumber))
                {
                    _logger.Information("Заказ {OrderNumber} уже находится в очереди", orderNumber);
                    return;
                }

                // The config is re-read on every call, so IP list changes apply on the next call.
                var ips = _configurationService.Get().GetParsedIps();
                // With no parsed IPs the order is only queued, and RefreshReserves places it
                // later.
                if (!ips.Any()) // если список IP адресов пустой - резервирование невозможно
                {
                    _queue.Enqueue(new PlatformContent
                    {
                        OrderNumber = orderNumber,
                        Text = text
                    });
                    _logger.Information(
                        "Не найдено доступных платформ, заказ {OrderNumber} добавлен в очередь. Текущая очередь: {Queue}",
                        orderNumber, _queue.Select(x => x.OrderNumber));
                    return;
                }
                
                // если список не пустой, перебираем все IP адреса
                IPAddress firstAvailableIp = null;
                PlatformResponse firstAvailableInstance = null;
                // The scan continues after a free platform is found, because a platform already
                // holding this order takes precedence over the first free one.
                foreach (var ip in ips)
                {
                    // получаем данные автомата, для которых выполняется резервирование
                    var instance = _communicationService.GetPlatformInfo(ip, true);
                    // Unreachable platforms are skipped.
                    if (instance == null)
                        continue;

                    // если данные по текущему заказу уже лежат на платформе (т.е. платформа уже "обработана") - отменяем установку резерва
                    if (instance.OrderNumber == orderNumber)
                    {
                        // если платформа включена и время активации нового и старого состояния отличается (или старое не записано) - обновляем резерв
                        if (instance.State == PlatformState.Activated &&
                            (!_lastActivationTimes.TryGetValue(ip, out var lastActivation) || instance.LastActivation != lastActivation))
                        {
                            // The platform holds this order but was activated again since the
                            // stored time, or has no stored time. It is reserved again and wins
                            // over any free platform.
                            firstAvailableIp = ip;
                            firstAvailableInstance = instance;
                            break;
                        }

                        // The platform holds this order and was not reactivated, so nothing is
                        // sent and nothing is queued.
                        _logger.Information("Заказ {OrderNumber} уже лежит на платформе", orderNumber);
                        return;
                    }

                    // Only the first free platform in config order is remembered.
                    if ( instance.OrderNumber == string.Empty &&
                         firstAvailableIp == null)
                    {
                        firstAvailableIp = ip;
                        firstAvailableInstance = instance;
                    }
                        
                }

                if(firstAvailableIp!=null)
                {
                    // Yellow marks a reserve. ClearReserves later turns archived platforms green.
                    var response = _communicationService.SetPlatformInfo(firstAvailableIp,
                        new PlatformParam(orderNumber, text, PlatformColor.Yellow, 0));
                
                    if (response)
                    {
                        // The activation time stored at reservation is the baseline ClearReserves
                        // compares against. For example, stored 10:00:00 and reported 10:05:12
                        // means the platform was activated, so the order is closed and the
                        // platform cleared.
                        _lastActivationTimes.Update(firstAvailableIp, firstAvailableInstance.LastActivation);
                        _logger.Information("Платформа {IP} зарезервирована заказом {OrderNumber}.", firstAvailableIp, orderNumber);
                        return;
                    }
                    
                    // Orders whose platform rejected the reservation are queued for
                    // RefreshReserves.
                    _queue.Enqueue(new PlatformContent
                    {
                        OrderNumber = orderNumber,
                        Text = text
                    });
                    _logger.Information("Заказ {OrderNumber} помещен в очередь. Текущая очередь: {Queue}",
                        orderNumber, _queue.Select(x => x.OrderNumber));
                    return;
                }

                // No free platform was found, so the order waits in the queue.
                _queue.Enqueue(new PlatformContent
                {
                    OrderNumber = orderNumber,
                    Text = text
                });
                _logger.Information("Заказ {OrderNumber} помещен в очередь. Текущая очередь: {Queue}",
                    orderNumber, _queue.Select(x => x.OrderNumber));
            }
        }

        /// <inheritdoc />
        public void RefreshReserves()
        {
            lock (_queue)
            {
                if (!_queue.Any()) return;

                var watch = Stopwatch.StartNew();
                // Expired orders may be dropped and others rotated here. A returned item is always
                // at the head, which is why the Dequeue below removes exactly it.
                var platform = GetPlatformFromQueue();
                watch.Stop();
                _logger.Information(
                    "Время затраченное на проверку очереди: {Time}",
                    watch.Elapsed.TotalSeconds);

                // если очередь пустая - отменяем установку резерва
                if (platform == null) return;

                var ips = _configurationService.Get().GetParsedIps();
                // если список IP адресов пустой - обработка очереди невозможна
                if (ips == null || !ips.Any())
                {
                    _logger.Error("Установка резерва пропущена, т.к. в конфиге нет доступных IP адресов");
                    return;
                }
                // если список не пустой, перебираем все IP адреса
                foreach (var ip in ips)
                {
                    // At most one queued order is placed per call. The loop breaks at the first
                    // free platform whether or not setting it succeeds. On failure the order stays
                    // at the head for the next pass.
                    var instance = _communicationService.GetPlatformInfo(ip, true);

                    if (instance == null)
                        continue;

                    // если на платформе нет данных заказа (т.е. платформа свободна для резерва) - устанавливаем резерв
                    if (instance.OrderNumber == string.Empty)
                    {
                        var response = _communicationService.SetPlatformInfo(ip,
                            new PlatformParam(platform.OrderNumber, platform.Text, PlatformColor.Yellow, 0));

                        // если платформа успешно обработала данные - делаем запись в лог
                        if (response)
                        {
                            _lastActivationTimes.Update(ip, instance.LastActivation);

                            _queue.Dequeue();
                            _logger.Information(
                                "Платформа {IP} зарезервирована заказом {OrderNumber}. Заказ удален из очереди. Текущая очередь: {Queue}",
                                ip, platform.OrderNumber, _queue.Select(x => x.OrderNumber));
                        }
                        else
                        {
                            _logger.Warning("Платформу {IP} не удалось зарезервировать заказом {OrderNumber}", ip, platform.OrderNumber);
                            
                        }
                        
                        break;
                    }
                }
            }
        }

        /// <inheritdoc />
        public void ClearReserves()
        {
            var ips = _configurationService.Get().GetParsedIps();
            if (!ips.Any())
            {
                // This counts consecutive calls with no parsed IPs. It resets to 0 as soon as any
                // IP is configured.
                noConnectionCounter++;
                // After 80 consecutive calls without IPs, the queue is discarded.
                if (noConnectionCounter >= 80)
                {
                    if (_queue.Any())
                    {
                        _queue.Clear();
                        _logger.Information(
                            "Очередь очищена, т.к. за продолжительное время не удалось найти доступные для связи платфомры");
                    }

                    // The counter is held at 79, so every further call without IPs reaches the
                    // threshold again and clears anything queued meanwhile, without growing the
                    // counter.
                    noConnectionCounter = 79;
                }

                return;
            }

            noConnectionCounter = 0;
            // если список не пустой, перебираем все IP адреса
            ips.ForEach(ip =>
            {
                // Unreachable platforms are skipped for this pass.
                var instance = _communicationService.GetPlatformInfo(ip, true);

                if (instance == null)
                    return;
                
                // The first time an IP is seen in this process, the platform is cleared
                // unconditionally. Its current activation time becomes the baseline, and nothing
                // else is checked on this pass.
                if (!_lastActivationTimes.ContainsKey(ip))
                {
                    _communicationService.ClearPlatform(ip);
                    _lastActivationTimes.Update(ip, instance.LastActivation);
                    return;
                }
                
                // если на платформе нет данных заказа - очищать нечего
                if (instance.OrderNumber == string.Empty)
                    return;

                // если платформа в архиве - выставляем зеленый цвет
                if (instance.State == PlatformState.Archive)
                {
                    // Archived platforms keep their order and are only recolored green. The
                    // request is sent only when the color differs, so repeated passes do not
                    // resend it.
                    if (instance.Color != PlatformColor.Green)
                        _communicationService.SetPlatformInfo(ip,
                            new PlatformParam(instance.OrderNumber, instance.Text, PlatformColor.Green, 0));
                    return;
                }

                // если заказ текущий и резерв еще не снят - ждем 1 минуту с закрытия заказа и убираем резерв
                if (instance.LastActivation == _lastActivationTimes[ip])
                {
                    // An unchanged activation time means the platform was not activated. This is
                    // compared with UtcNow, so LastOrderNumberUpdate must be UTC. For example, an
                    // update at 12:00:00 UTC is cleared from 12:01:00 UTC onward.
                    if (DateTime.UtcNow - instance.LastOrderNumberUpdate >= TimeSpan.FromMinutes(1))
                    {
                        _logger.Information(
                            "На платформу {IP} в течении минуты не был положен заказ - резерв удален.",
                            ip);

                        _communicationService.ClearPlatform(ip);
                        _orderCloseService.TryCloseOrder(instance.OrderNumber);
                    }

                    return;
                }

                // если платформа активировалась - заказ выдан, закрываем заказ и очищаем платформу
                _orderCloseService.TryCloseOrder(instance.OrderNumber);
                // The activation time differs from the stored baseline, so the order counts as
                // issued. It is closed first, then the platform is cleared.
                _communicationService.ClearPlatform(ip);
            });
        }

        /// <summary>
        /// Получает из очереди первую платформу, готовую к установке резерва
        /// </summary>
        private PlatformContent GetPlatformFromQueue()
        {
            // Each iteration either returns the head, drops it, or rotates it to the tail. Orders
            // are matched by comparing Number.ToString() with the stored string.
            for (var i = 0; i < _queue.Count; i++)
            {
                var platform = _queue.Peek();
                var order = _operationService.GetOrders().FirstOrDefault(item => item.Number.ToString() == platform.OrderNumber);
                // если заказ существует
                if (order != null)
                {
                    // получаем его позиции на кухне
                    var kitchenOrder = _operationService.GetKitchenOrders()
                        .FirstOrDefault(item => item.BaseOrderId == order.Id);
                    if (kitchenOrder != null)
                    {
                        // если не все позиции на кухне получили статус "Приготовлено" - возвращаем платформу
                        if (kitchenOrder.Items.Any(item => !item.ProcessingCompleteTime.HasValue))
                        {
                            // Items are still cooking, so this order keeps its place and may be
                            // reserved before it is ready.
                            return platform;
                        }
                        
                        // This is the latest completion time across all items, that is, when the
                        // order became fully cooked.
                        var statusChangeTime = kitchenOrder.Items.Where(item => item.ProcessingCompleteTime.HasValue)
                            .Select(item => item.ProcessingCompleteTime.Value).Max();
                        // если после приготовления всех позиций заказа прошло 3 минуты и заказ не передали на платформу - резерв не ставим, удаляем заказ из очереди
                        if (DateTime.Now - statusChangeTime >= TimeSpan.FromMinutes(3))
                        {
                            // An order cooked over three minutes ago without a platform is dropped
                            // from the queue and closed.
                            _queue.Dequeue();
                            _orderCloseService.TryCloseOrder(platform.OrderNumber);
                            _logger.Information(
                                "После приготовления всех позиций заказа {OrderNumber} его в течении 3 минут не поставили на платформу, заказ удален из очереди. Текущая очередь: {Queue}",
                                platform.OrderNumber, _queue.Select(x => x.OrderNumber));
                            continue;
                        } 
                        // если после приготовления всех позиций заказа еще не прошло 3 минут - платформу оставляем в покое и ждем ее установки на кухнее
                        else
                        {
                            return platform;
                        }
                    }
                }

                // если заказа или его позиций на кухне нет - переносим его в конец очереди, чтобы не задерживать заказы за ним
                _queue.Enqueue(_queue.Dequeue());
            }

            // Nothing qualified. Orders not found among open orders, or without a kitchen order,
            // remain queued after rotation.
            return null;
        }
    }
}
