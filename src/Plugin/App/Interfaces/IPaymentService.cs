/*
 * Looks up a payment type by its key.
 */
using Resto.Front.Api.Data.Payments;

namespace Plugin.App.Interfaces {
    public interface IPaymentService {
        IPaymentType GetPayment(string paymentKey);
    }
}
