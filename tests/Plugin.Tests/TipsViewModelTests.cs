/*
 * Tests the tips view model through its on-screen keypad and pay command, on an order with a sum
 * of 10. Press runs the insert command for the button whose caption matches and returns the input
 * text. CanPay reads the pay command's current executable state. The separator comes from the host
 * UI culture, because the keypad's comma button types that culture's decimal separator.
 */
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Input;
using Autofac;
using Plugin.App.Interfaces;
using Plugin.App.Wpf.ViewModels;
using ReactiveUI;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.V7;
using Xunit;

namespace Plugin.Tests
{
    public class TipsViewModelTests : PluginTest
    {
        private readonly Order _order;
        private readonly TipsViewModel _viewModel;
        private readonly string _separator;

        public TipsViewModelTests()
        {
            _order = AddOrder(10m);
            _viewModel = Container.Resolve<TipsViewModel>(
                new TypedParameter(typeof(IScreen), null),
                new TypedParameter(typeof(IOrder), _order));
            _separator = Host.UICulture.NumberFormat.NumberDecimalSeparator;
        }

        [Fact]
        public void Keypad_types_digits_one_separator_two_decimals_replaces_a_leading_0_and_X_clears()
        {
            // A separator on empty input becomes "0" plus the separator. A second separator is
            // ignored, and a third decimal digit is dropped, so typing 5,123 leaves 5,12.
            Assert.Equal("0" + _separator, Press(","));
            Assert.Equal("", Press("X"));
            Assert.Equal("0", Press("0"));
            Assert.Equal("5", Press("5"));
            Assert.Equal("5" + _separator, Press(","));
            Assert.Equal("5" + _separator, Press(","));
            Press("1");
            Press("2");
            Assert.Equal("5" + _separator + "12", Press("3"));
        }

        [Fact]
        public void Pay_is_enabled_from_the_order_sum_and_records_the_tip_that_AddTipsToOrder_adds()
        {
            var tip = AddTipPaymentType();
            var tips = Container.Resolve<ITipsService>();
            Assert.True(tips.IsConfigurePluginTips(Host, _order.Id));

            // The input is the total to pay. 9 is below the order sum of 10, so pay stays
            // disabled, while 12,5 leaves a tip of 12.5 − 10 = 2.5.
            Press("9");
            Assert.False(CanPay());
            Press("X");
            Press("1");
            Press("2");
            Press(",");
            Press("5");
            Assert.Equal($"Tip: {2.5m:C}", _viewModel.TipAmount);
            Assert.True(CanPay());
            ((ICommand)_viewModel.PayCommand).Execute(null);

            // Executing pay stores the tip, which AddTipsToOrder then applies as a single payment
            // of 2.5 of the tip type.
            Assert.True(tips.AddTipsToOrder(Host, _order.Id));
            var payment = Assert.Single(_order.Payments);
            Assert.Equal((tip.Id, 2.5m), (payment.Type.Id, payment.Sum));
        }

        private string Press(string content)
        {
            _viewModel.InsertDataCommand.Execute(_viewModel.Buttons.Single(button => button.Content == content)).Wait();
            return _viewModel.InputValue;
        }

        private bool CanPay() => _viewModel.PayCommand.CanExecute.FirstAsync().Wait();
    }
}
