/*
 * Checks that the payment service picks a host payment type by a case-insensitive substring match
 * on its system key, and that the type it finds stays cached after the host's list is emptied.
 */
using Autofac;
using Plugin.App.Interfaces;
using Plugin.App.Services;
using Resto.Front.Api.V7;
using Xunit;

namespace Plugin.Tests
{
    public class PaymentServiceTests : PluginTest
    {
        [Fact]
        public void GetPayment_finds_the_type_whose_key_contains_the_key_ignoring_case_and_keeps_it_cached()
        {
            var tip = new PaymentType { Name = "Tip", SystemKey = "front.ngeniustippayment" };
            Host.PaymentTypes.Add(new PaymentType { Name = "Card", SystemKey = GeneralConstantsService.PaymentKey });
            Host.PaymentTypes.Add(tip);
            var payments = Container.Resolve<IPaymentService>();

            Assert.Same(tip, payments.GetPayment(GeneralConstantsService.PaymentTipKey));
            // With the host list cleared, the second lookup can only succeed from the cache.
            Host.PaymentTypes.Clear();
            Assert.Same(tip, payments.GetPayment(GeneralConstantsService.PaymentTipKey));
        }
    }
}
