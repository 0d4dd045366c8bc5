// Stand-in for iikoFront's plug-in API (Resto.Front.Api.V7.dll): only the members this plug-in calls, with the real names and signatures.
using System;
using System.Collections.Generic;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.UI;
using Resto.Front.Api.V7;

namespace Resto.Front.Api
{
    public interface IFrontPlugin : IDisposable
    {
    }

    public sealed class PluginContext
    {
        public static ILog Log { get; private set; }
        public static IOperationService Operations { get; private set; }
        public static INotificationService Notifications { get; private set; }
        public static IPluginIntegrationService Integration { get; private set; }

        public static void Initialize(ILog log, IOperationService operations, INotificationService notifications, IPluginIntegrationService integration)
        {
            Log = log;
            Operations = operations;
            Notifications = notifications;
            Integration = integration;
        }
    }

    public interface ILog
    {
        void Info(string message);
        void Warn(string message);
        void Error(string message);
        void Error(string message, Exception exception);
    }

    public interface INotificationService
    {
    }

    public interface IPluginIntegrationService
    {
        string GetConfigsDirectoryPath();
    }

    public interface IReceiptPrinter
    {
    }

    public interface IOperationService
    {
        IOrder GetOrderById(Guid id);
        IOrder TryGetOrderById(Guid id);
        string TryGetOrderExternalDataByKey(IOrder order, string key);
        IReadOnlyList<IPaymentType> GetPaymentTypes();
        string GetPaymentSystemKey(IPaymentType paymentType);
        IReadOnlyList<IDonationType> GetDonationTypesCompatibleWith(IOrder order);
        IPaymentItem AddDonation(ICredentials credentials, IOrder order, IDonationType donationType, IPaymentType paymentType, decimal amount);
        void DeleteDonation(ICredentials credentials, IOrder order, IPaymentItem paymentItem);
        IHostTerminalSettings GetHostTerminalSettings();
        ICredentials AuthenticateByPin(string pin);
        IDisposable AddButtonToPluginsMenu(string caption, Action<(IViewManager vm, IReceiptPrinter printer)> callback);
        IDisposable AddButtonToOrderEditScreen(string caption, Action<(IOrder order, IOperationService os, IViewManager vm)> callback, string iconGeometry = null);
    }
}

namespace Resto.Front.Api.Extensions
{
    public static class OperationServiceExtensions
    {
        /// <summary>
        /// Writes straight into the in-memory FrontHost order, so operationService must be a
        /// FrontHost, and isPublic and credentials are ignored. In iikoFront, the change goes
        /// through an edit session that is submitted with those credentials.
        /// </summary>
        public static void AddOrderExternalData(this IOperationService operationService, string key, string value, bool isPublic, IOrder order, ICredentials credentials)
        {
            ((FrontHost)operationService).Find(order.Id).ExternalData[key] = value;
        }

        public static void DeleteOrderExternalData(this IOperationService operationService, string key, IOrder order, ICredentials credentials)
        {
            ((FrontHost)operationService).Find(order.Id).ExternalData.Remove(key);
        }
    }
}

namespace Resto.Front.Api.Exceptions
{
    public class AuthenticationException : Exception
    {
        public AuthenticationException(string message) : base(message)
        {
        }
    }
}

namespace Resto.Front.Api.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginLicenseModuleIdAttribute : Attribute
    {
        public PluginLicenseModuleIdAttribute(int moduleId)
        {
            ModuleId = moduleId;
        }

        public int ModuleId { get; }
    }
}

namespace Resto.Front.Api.UI
{
    public interface IViewManager
    {
        string ShowKeyboard(string title, string initialText = "", bool isMultiline = true, int maxLength = int.MaxValue, bool capitalize = false, bool isPassword = false);
    }
}

namespace Resto.Front.Api.Data.Orders
{
    public interface IOrder
    {
        Guid Id { get; }
        int Number { get; }
        decimal ResultSum { get; }
        IReadOnlyList<IPaymentItem> Payments { get; }
    }
}

namespace Resto.Front.Api.Data.Payments
{
    public interface IPaymentItem
    {
        IPaymentType Type { get; }
        decimal Sum { get; }
    }

    public interface IPaymentType
    {
        Guid Id { get; }
        string Name { get; }
    }

    public interface IDonationType
    {
        Guid Id { get; }
        string Name { get; }
        IReadOnlyList<IPaymentType> PaymentTypes { get; }
    }
}

namespace Resto.Front.Api.Data.Security
{
    public interface ICredentials
    {
        Guid Id { get; }
    }
}

namespace Resto.Front.Api.Data.Organization
{
    public interface IHostTerminalSettings
    {
        System.Globalization.CultureInfo UICulture { get; }
    }
}
