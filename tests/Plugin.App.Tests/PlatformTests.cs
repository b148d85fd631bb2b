/*
 * Runs the plugin's platform services against PlatformDevice listeners on loopback addresses. The
 * tests cover direct set, read and clear; network search and the detection worker; reserving
 * orders and queueing them; clearing finished platforms; and the refresh worker. Each test takes
 * its own 127.0.0.x block, and xUnit runs tests of one collection one after another, never in
 * parallel.
 */
using System;
using System.Linq;
using System.Net;
using Client.IssueArea.Models;
using IssueArea.Device;
using Plugin.App.Services;
using Plugin.App.Workers;
using Resto.Front.Api.Data.Orders;
using Serilog;
using Xunit;

namespace Plugin.App.Tests
{
    /// <summary>
    /// Тесты со стендами платформ: одна коллекция, чтобы поиск видел только свои платформы
    /// </summary>
    [Collection("Platforms")]
    public class PlatformTests
    {
        /// <summary>
        /// The tests expect a reserved order to show Yellow and an order on an archived platform to
        /// turn Green.
        /// </summary>
        private const int Yellow = 0xFFFF00, Green = 0x00FF00;

        [Fact]
        public void Communication_sets_reads_and_clears_a_platform()
        {
            using var device = new PlatformDevice("127.0.0.11");
            var communication = TestHost.NewCommunication();
            var ip = IPAddress.Parse("127.0.0.11");

            Assert.True(communication.SetPlatformInfo(ip, new PlatformParam("7", "Заказ 7", Yellow, 0)));
            var info = communication.GetPlatformInfo(ip);
            Assert.Equal(("7", "Заказ 7", Yellow), (info.OrderNumber, info.Text, info.Color));

            // After clearing, the device reports an empty order number.
            communication.ClearPlatform(ip);
            Assert.Equal(string.Empty, communication.GetPlatformInfo(ip).OrderNumber);

            var nowhere = IPAddress.Parse("127.0.0.12");
            Assert.Null(communication.GetPlatformInfo(nowhere));
            Assert.False(communication.SetPlatformInfo(nowhere, new PlatformParam("7", "7", Yellow, 0)));
            communication.ClearPlatform(nowhere);
        }

        [Fact]
        public void Search_finds_the_platforms_of_the_local_network_and_keeps_saved_auto_ones()
        {
            using var first = new PlatformDevice("127.0.0.21");
            using var second = new PlatformDevice("127.0.0.22");
            var config = TestHost.NewConfigService(TestHost.NewFront());
            // Get returns the cached instance, so this address reaches the detection service
            // through the same config object without being saved.
            config.Get().AutoIps.Add("127.0.0.22");

            var found = new DetectionService(TestHost.NewCommunication(), config, Log.Logger).GetPlatformIPList();

            // The result is sorted before comparing, so the test does not depend on the order in
            // which addresses are found.
            Assert.Equal(new[] { "127.0.0.21", "127.0.0.22" }, found.Select(ip => ip.ToString()).OrderBy(ip => ip));
        }

        [Fact]
        public void Detection_worker_saves_found_platforms_only_when_auto_addresses_are_on()
        {
            using var device = new PlatformDevice("127.0.0.31");
            var front = TestHost.NewFront();
            var config = TestHost.NewConfigService(front);
            config.Get().AutoIps.Add("127.0.0.32");
            config.Save(config.Get());
            using var worker = new PlatformDetectionWorker(Log.Logger,
                new DetectionService(TestHost.NewCommunication(), config, Log.Logger), config);

            // Automatic addresses are off by default, so a run must leave the saved list as it
            // was; reading through a new service checks what is on disk.
            worker.Elapsed();
            Assert.Equal(new[] { "127.0.0.32" }, TestHost.NewConfigService(front).Get().AutoIps);

            config.Get().AutoIpsEnabled = true;
            worker.Elapsed();
            Assert.Equal(new[] { "127.0.0.31" }, TestHost.NewConfigService(front).Get().AutoIps);
        }

        [Fact]
        public void Reserve_puts_an_order_on_a_free_platform_else_queues_it_once()
        {
            using var device = new PlatformDevice("127.0.0.41");
            var front = TestHost.NewFront();
            var reserve = TestHost.NewReserveService(front, TestHost.NewConfigService(front, "127.0.0.41"));
            var communication = TestHost.NewCommunication();
            var ip = IPAddress.Parse("127.0.0.41");
            foreach (var number in new[] { 401, 402 })
            {
                front.AddKitchenOrder(front.AddOrder(number, OrderServiceTypes.Common), 1);
            }

            reserve.SetReserve("401", "401");
            // Reserving the same order twice changes nothing; the platform still shows 401.
            reserve.SetReserve("401", "401");
            Assert.Equal(("401", Yellow), (device.OrderNumber, device.Color));

            var withoutKitchenOrder = front.AddOrder(400, OrderServiceTypes.Common);
            // Order 400 has no kitchen order yet, and 402 is reserved twice while the one platform
            // is busy.
            reserve.SetReserve("400", "400");
            reserve.SetReserve("402", "402");
            reserve.SetReserve("402", "402");
            // The platform still holds 401, so refresh places nothing.
            reserve.RefreshReserves();
            Assert.Equal("401", device.OrderNumber);

            communication.ClearPlatform(ip);
            // The queue is 400 then 402, but refresh places 402, because 400 still has no kitchen
            // order.
            reserve.RefreshReserves();
            Assert.Equal(("402", Yellow), (device.OrderNumber, device.Color));

            front.AddKitchenOrder(withoutKitchenOrder, 1);
            communication.ClearPlatform(ip);
            reserve.RefreshReserves();
            // Now that 400 has a kitchen order, it is placed next.
            Assert.Equal("400", device.OrderNumber);

            communication.ClearPlatform(ip);
            reserve.RefreshReserves();
            // The queue is empty: the second 402 request was not queued again, so the platform
            // stays free.
            Assert.Equal(string.Empty, device.OrderNumber);
        }

        [Fact]
        public void Reserve_puts_again_an_order_on_its_activated_platform_unknown_since_a_restart()
        {
            using var device = new PlatformDevice("127.0.0.42");
            var front = TestHost.NewFront();
            // The order is written straight to the device, so the new reserve service knows
            // nothing about it.
            device.OrderNumber = "403";
            device.Activate();

            TestHost.NewReserveService(front, TestHost.NewConfigService(front, "127.0.0.42")).SetReserve("403", "403");

            // The service is expected to show 403 again on the platform that already holds it, not
            // to queue it.
            Assert.Equal(("403", Yellow), (device.OrderNumber, device.Color));
        }

        [Fact]
        public void Refresh_drops_a_queued_order_cooked_over_three_minutes_ago()
        {
            using var device = new PlatformDevice("127.0.0.51");
            var front = TestHost.NewFront();
            var reserve = TestHost.NewReserveService(front, TestHost.NewConfigService(front, "127.0.0.51"));
            front.AddKitchenOrder(front.AddOrder(501, OrderServiceTypes.Common), 1);
            // Order 501 has a kitchen order that is not cooked, while 502 was cooked four minutes
            // ago.
            front.Cook(front.AddKitchenOrder(front.AddOrder(502, OrderServiceTypes.Common), 1), DateTime.Now.AddMinutes(-4));

            reserve.SetReserve("501", "501");
            reserve.SetReserve("502", "502");
            TestHost.NewCommunication().ClearPlatform(IPAddress.Parse("127.0.0.51"));
            // With 501 placed and 502 queued, clearing the platform and refreshing leaves it
            // empty: 502 is dropped, not placed.
            reserve.RefreshReserves();

            Assert.Equal(string.Empty, device.OrderNumber);
        }

        [Fact]
        public void ClearReserves_clears_new_activated_and_stale_platforms_and_greens_archived_ones()
        {
            using var archived = new PlatformDevice("127.0.0.61");
            using var activated = new PlatformDevice("127.0.0.62");
            using var stale = new PlatformDevice("127.0.0.63");
            var front = TestHost.NewFront();
            var reserve = TestHost.NewReserveService(front, TestHost.NewConfigService(front, "127.0.0.61", "127.0.0.62", "127.0.0.63"));
            // 999 is set directly on an Idle device, and the first ClearReserves is expected to
            // empty it.
            archived.OrderNumber = "999";
            var pickup = front.AddOrder(602, OrderServiceTypes.DeliveryPickUp);
            front.Cook(front.AddKitchenOrder(pickup, 1), DateTime.Now);

            reserve.ClearReserves();
            Assert.Equal(string.Empty, archived.OrderNumber);

            reserve.SetReserve("601", "601");
            reserve.SetReserve("602", "602");
            // The asserts expect 601, 602 and 603 to land on .61, .62 and .63 in turn.
            reserve.SetReserve("603", "603");
            archived.ToArchive();
            activated.Activate();
            // The device refreshes this time only when a POST changes the number, so it is set by
            // hand to make the order look two minutes old.
            stale.LastOrderNumberUpdate = DateTime.UtcNow.AddMinutes(-2);
            reserve.ClearReserves();

            Assert.Equal(("601", Green), (archived.OrderNumber, archived.Color));
            Assert.Equal(string.Empty, activated.OrderNumber);
            // Clearing the activated platform also closes its cooked pickup order 602.
            Assert.Equal(DeliveryStatus.Closed, pickup.DeliveryStatus);
            Assert.Equal(string.Empty, stale.OrderNumber);
        }

        [Fact]
        public void Refresh_worker_clears_an_activated_platform_then_puts_the_next_queued_order_on_it()
        {
            using var device = new PlatformDevice("127.0.0.71");
            var front = TestHost.NewFront();
            var reserve = TestHost.NewReserveService(front, TestHost.NewConfigService(front, "127.0.0.71"));
            front.AddKitchenOrder(front.AddOrder(702, OrderServiceTypes.Common), 1);
            reserve.ClearReserves();
            reserve.SetReserve("701", "701");
            reserve.SetReserve("702", "702");
            device.Activate();

            // The worker is never started, so its timer never fires and only the explicit Elapsed
            // call runs.
            using var worker = new RefreshPlatformsWorker(Log.Logger, reserve);
            worker.Elapsed();

            // One run clears the activated 701 and places the queued 702.
            Assert.Equal(("702", Yellow), (device.OrderNumber, device.Color));
        }
    }
}
