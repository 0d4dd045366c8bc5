// Stand-in for iikoFront itself: an in-memory host for one plug-in. The host's part (the example or a test) puts in
// the users, orders, payment and donation types, the UI culture and the config folder, and presses the plug-in's buttons.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.V7
{
    public sealed class FrontHost : IOperationService, INotificationService, IPluginIntegrationService, ILog, IHostTerminalSettings, IViewManager, IReceiptPrinter
    {
        private readonly Dictionary<string, Action<IOrder>> _buttons = new Dictionary<string, Action<IOrder>>();

        public FrontHost(string configsDirectoryPath)
        {
            ConfigsDirectoryPath = configsDirectoryPath;
        }

        public string ConfigsDirectoryPath { get; }
        public CultureInfo UICulture { get; set; } = CultureInfo.CurrentCulture;
        public List<User> Users { get; } = new List<User>();
        public List<Order> Orders { get; } = new List<Order>();
        public List<PaymentType> PaymentTypes { get; } = new List<PaymentType>();
        public List<DonationType> DonationTypes { get; } = new List<DonationType>();
        public IReadOnlyCollection<string> Buttons => _buttons.Keys;

        public bool Press(string caption, IOrder order = null)
        {
            if (!_buttons.TryGetValue(caption, out var callback))
            {
                Warn($"No button \"{caption}\" to press");
                return false;
            }

            callback(order);
            return true;
        }

        internal Order Find(Guid id) => Orders.Find(order => order.Id == id);

        public IOrder GetOrderById(Guid id) => Find(id) ?? throw new KeyNotFoundException($"No order {id}");

        public IOrder TryGetOrderById(Guid id) => Find(id);

        public string TryGetOrderExternalDataByKey(IOrder order, string key) =>
            Find(order.Id).ExternalData.TryGetValue(key, out var value) ? value : null;

        public IReadOnlyList<IPaymentType> GetPaymentTypes() => PaymentTypes;

        public string GetPaymentSystemKey(IPaymentType paymentType) => ((PaymentType)paymentType).SystemKey;

        /// <summary>
        /// Returns every donation type whatever the order is, whereas iikoFront returns only the
        /// types compatible with that order.
        /// </summary>
        public IReadOnlyList<IDonationType> GetDonationTypesCompatibleWith(IOrder order) => DonationTypes;

        public IPaymentItem AddDonation(ICredentials credentials, IOrder order, IDonationType donationType, IPaymentType paymentType, decimal amount)
        {
            var item = new PaymentItem(paymentType, amount);
            var target = Find(order.Id);
            target.Payments = target.Payments.Concat(new[] { item }).ToList();
            return item;
        }

        public void DeleteDonation(ICredentials credentials, IOrder order, IPaymentItem paymentItem)
        {
            var target = Find(order.Id);
            target.Payments = target.Payments.Where(item => item != paymentItem).ToList();
        }

        public IHostTerminalSettings GetHostTerminalSettings() => this;

        public ICredentials AuthenticateByPin(string pin) =>
            Users.Find(user => user.Pin == pin) ?? throw new AuthenticationException("No user has this pin");

        public IDisposable AddButtonToPluginsMenu(string caption, Action<(IViewManager vm, IReceiptPrinter printer)> callback) =>
            AddButton(caption, _ => callback((this, this)));

        public IDisposable AddButtonToOrderEditScreen(string caption, Action<(IOrder order, IOperationService os, IViewManager vm)> callback, string iconGeometry = null) =>
            AddButton(caption, order => callback((order, this, this)));

        private IDisposable AddButton(string caption, Action<IOrder> callback)
        {
            _buttons.Add(caption, callback);
            return new Removal(() => _buttons.Remove(caption));
        }

        public string GetConfigsDirectoryPath() => ConfigsDirectoryPath;

        public void Info(string message) => Console.WriteLine($"INFO  {message}");

        public void Warn(string message) => Console.WriteLine($"WARN  {message}");

        public void Error(string message) => Console.WriteLine($"ERROR {message}");

        public void Error(string message, Exception exception) => Console.WriteLine($"ERROR {message}{Environment.NewLine}{exception}");

        /// <summary>
        /// Reads one console line and ignores isMultiline, maxLength, capitalize and isPassword,
        /// whereas iikoFront shows its on-screen keyboard and honours them. At the end of input,
        /// Console.ReadLine gives null.
        /// </summary>
        public string ShowKeyboard(string title, string initialText = "", bool isMultiline = true, int maxLength = int.MaxValue, bool capitalize = false, bool isPassword = false)
        {
            Console.Write($"{title} [{initialText}]: ");
            return Console.ReadLine();
        }

        private sealed class Removal : IDisposable
        {
            private readonly Action _remove;

            public Removal(Action remove)
            {
                _remove = remove;
            }

            public void Dispose() => _remove();
        }
    }

    public sealed class User : ICredentials
    {
        public Guid Id { get; } = Guid.NewGuid();
        public string Pin { get; set; }
    }

    public sealed class Order : IOrder
    {
        public Guid Id { get; } = Guid.NewGuid();
        public int Number { get; set; }
        public decimal ResultSum { get; set; }
        public IReadOnlyList<IPaymentItem> Payments { get; internal set; } = new List<IPaymentItem>();
        public Dictionary<string, string> ExternalData { get; } = new Dictionary<string, string>();
    }

    public sealed class PaymentItem : IPaymentItem
    {
        public PaymentItem(IPaymentType type, decimal sum)
        {
            Type = type;
            Sum = sum;
        }

        public IPaymentType Type { get; }
        public decimal Sum { get; }
    }

    public sealed class PaymentType : IPaymentType
    {
        public Guid Id { get; } = Guid.NewGuid();
        public string Name { get; set; }
        public string SystemKey { get; set; }
    }

    public sealed class DonationType : IDonationType
    {
        public Guid Id { get; } = Guid.NewGuid();
        public string Name { get; set; }
        public IReadOnlyList<IPaymentType> PaymentTypes { get; set; } = new List<IPaymentType>();
    }
}
