/*
 * Drives the order service through its reactive external-data subject. An Add message stores the
 * dictionary on the matching order as indented JSON, GetExternalData deserializes it back, and a
 * Remove message deletes the key. A message for an order id the host does not have is also
 * published, and it must leave that id without data.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Autofac;
using Newtonsoft.Json;
using Plugin.App.Enums;
using Plugin.App.Helpers;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using Xunit;

namespace Plugin.Tests
{
    public class OrderServiceTests : PluginTest
    {
        [Fact]
        public void Published_data_is_written_to_the_order_as_json_read_back_and_removed()
        {
            var order = AddOrder(10m);
            var unknownOrderId = Guid.NewGuid();
            var data = new Dictionary<string, decimal> { ["tip"] = 2.5m };
            // The unknown id is published before the real order's message, and it must not stop
            // that later message from being applied.
            foreach (var orderId in new[] { unknownOrderId, order.Id })
            {
                RxOrderSubject.ExternalData.OnNext(new OrderExternalData { OrderId = orderId, Key = "ngenius", ExternalData = data, Operation = ExternalDataOperation.Add });
            }

            // Handling is asynchronous, so the test polls up to 7000 ms for the key instead of
            // asserting at once.
            Assert.True(SpinWait.SpinUntil(() => order.ExternalData.ContainsKey("ngenius"), 7000));
            Assert.Equal(JsonConvert.SerializeObject(data, Formatting.Indented), order.ExternalData["ngenius"]);
            var orders = Container.Resolve<IOrderService>();
            Assert.Equal(data, orders.GetExternalData<Dictionary<string, decimal>>(order.Id, "ngenius"));
            Assert.Null(orders.GetExternalData<Dictionary<string, decimal>>(unknownOrderId, "ngenius"));

            RxOrderSubject.ExternalData.OnNext(new OrderExternalData { OrderId = order.Id, Key = "ngenius", Operation = ExternalDataOperation.Remove });
            Assert.True(SpinWait.SpinUntil(() => !order.ExternalData.ContainsKey("ngenius"), 7000));
            Assert.Null(orders.GetExternalData<Dictionary<string, decimal>>(order.Id, "ngenius"));
        }
    }
}
