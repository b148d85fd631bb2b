/*
 * Checks that a plugin built over an in-memory front sends new kitchen orders to a platform device
 * at a loopback address saved in the config. The Platforms collection makes xUnit run these tests
 * one at a time.
 */
using System.Threading;
using IssueArea.Device;
using Resto.Front.Api.Data.Orders;
using Xunit;

namespace Plugin.App.Tests
{
    /// <summary>
    /// Плагин, созданный за проверкой лицензии, как его создает касса, получившая лицензию
    /// </summary>
    [Collection("Platforms")]
    public class StartTests
    {
        [Fact]
        public void Started_plugin_reserves_a_platform_for_a_new_hall_order()
        {
            using var device = new PlatformDevice("127.0.0.81");
            var front = TestHost.NewFront();
            TestHost.NewConfigService(front, "127.0.0.81");
            front.AttachToPluginContext();

            using var plugin = new IssueAreaPlugin();
            front.AddKitchenOrder(front.AddOrder(801, OrderServiceTypes.Common), 1);

            // Polls the device for up to 5000 ms for the order number rather than reading it once.
            Assert.True(SpinWait.SpinUntil(() => device.OrderNumber == "801", 5000));
            Assert.Equal(0xFFFF00, device.Color);
        }

        [Fact]
        public void Kitchen_order_reserves_only_for_the_enabled_kind_of_order()
        {
            using var device = new PlatformDevice("127.0.0.82");
            var front = TestHost.NewFront();
            var config = TestHost.NewConfigService(front, "127.0.0.82");
            // Hall orders are switched off while delivery stays enabled from the saved defaults,
            // and the change is saved before the plugin is created.
            config.Get().HallEnabled = false;
            config.Save(config.Get());
            front.AttachToPluginContext();

            using var plugin = new IssueAreaPlugin();
            front.AddKitchenOrder(front.AddOrder(802, OrderServiceTypes.Common), 1);
            // A Common order with the hall kind switched off leaves the device number empty.
            Assert.Equal(string.Empty, device.OrderNumber);

            front.AddKitchenOrder(front.AddOrder(803, OrderServiceTypes.DeliveryPickUp), 1);
            Assert.Equal("803", device.OrderNumber);
        }
    }
}
