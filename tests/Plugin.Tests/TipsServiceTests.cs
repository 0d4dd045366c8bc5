/*
 * Exercises the tips service on a fresh order with a sum of 10. A tip needs a payment type with
 * the tip key, a donation type that takes it, and an amount stored by AddTipsInfo before
 * AddTipsToOrder puts it on the order. Each missing piece makes the calls return false and adds no
 * payment.
 */
using Autofac;
using Plugin.App.Interfaces;
using Resto.Front.Api.V7;
using Xunit;

namespace Plugin.Tests
{
    public class TipsServiceTests : PluginTest
    {
        private readonly ITipsService _tips;
        private readonly Order _order;

        public TipsServiceTests()
        {
            _tips = Container.Resolve<ITipsService>();
            _order = AddOrder(10m);
        }

        [Fact]
        public void Tips_are_refused_without_a_tip_payment_type_a_donation_type_taking_it_or_a_configured_tip()
        {
            Assert.False(_tips.AddTipsInfo(_order.Id, 1m));
            Assert.False(_tips.AddTipsToOrder(Host, _order.Id));
            // A card payment type alone is not a tip payment type, so the plugin tips still count
            // as not configured.
            Host.PaymentTypes.Add(new PaymentType { Name = "Card", SystemKey = "NGeniusPayment" });
            Assert.False(_tips.IsConfigurePluginTips(Host, _order.Id));
            AddTipPaymentType(takenByDonation: false);
            Assert.False(_tips.IsConfigurePluginTips(Host, _order.Id));
            Assert.Empty(_order.Payments);
        }

        [Fact]
        public void An_added_tip_replaces_the_earlier_one_once()
        {
            var tip = AddTipPaymentType();
            foreach (var amount in new[] { 1m, 2m })
            {
                Assert.True(_tips.IsConfigurePluginTips(Host, _order.Id));
                Assert.True(_tips.AddTipsInfo(_order.Id, amount));
                Assert.True(_tips.AddTipsToOrder(Host, _order.Id));
            }

            var payment = Assert.Single(_order.Payments);
            Assert.Equal((tip.Id, 2m), (payment.Type.Id, payment.Sum));
            // The stored tip is used only once: a further AddTipsToOrder without a new AddTipsInfo
            // fails.
            Assert.False(_tips.AddTipsToOrder(Host, _order.Id));
        }
    }
}
