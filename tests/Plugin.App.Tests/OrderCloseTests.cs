/*
 * Checks that TryCloseOrder closes only a pickup order whose kitchen order is cooked. Orders 101
 * to 104 cover one case each: cooked pickup, cooked courier delivery, cooked common order, and a
 * pickup order cooked with an extra argument to Cook.
 */
using System;
using Resto.Front.Api.Data.Orders;
using Xunit;

namespace Plugin.App.Tests
{
    public class OrderCloseTests
    {
        [Fact]
        public void TryCloseOrder_closes_only_a_cooked_open_pickup_order()
        {
            var front = TestHost.NewFront();
            var service = TestHost.NewOrderCloseService(front);
            var pickup = front.AddOrder(101, OrderServiceTypes.DeliveryPickUp);
            front.Cook(front.AddKitchenOrder(pickup, 2), DateTime.Now);
            var courier = front.AddOrder(102, OrderServiceTypes.DeliveryByCourier);
            front.Cook(front.AddKitchenOrder(courier, 1), DateTime.Now);
            front.Cook(front.AddKitchenOrder(front.AddOrder(103, OrderServiceTypes.Common), 1), DateTime.Now);
            var cooking = front.AddOrder(104, OrderServiceTypes.DeliveryPickUp);
            // The trailing argument to Cook is the only difference from order 101, and the test
            // expects order 104 to stay New.
            front.Cook(front.AddKitchenOrder(cooking, 2), DateTime.Now, 1);

            Assert.True(service.TryCloseOrder("101"));
            Assert.Equal(DeliveryStatus.Closed, pickup.DeliveryStatus);
            // Order 101 is already Closed, so a second call returns false and closes nothing
            // again.
            Assert.False(service.TryCloseOrder("101"));
            // A number that is not numeric gives false rather than an exception.
            Assert.False(service.TryCloseOrder("abc"));
            Assert.False(service.TryCloseOrder("102"));
            Assert.False(service.TryCloseOrder("103"));
            Assert.False(service.TryCloseOrder("104"));
            Assert.Equal(DeliveryStatus.New, courier.DeliveryStatus);
            Assert.Equal(DeliveryStatus.New, cooking.DeliveryStatus);
        }
    }
}
