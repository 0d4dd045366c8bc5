/*
 * A tip for one order: its amount with the donation type and payment type it is booked under.
 */
using System;
using Resto.Front.Api.Data.Payments;

namespace Plugin.App.Models {
    public class TipsInformation {
        public Guid          OrderId      { get; set; }
        public IDonationType DonationType { get; set; } = default!;
        public IPaymentType  PaymentType  { get; set; } = default!;
        public decimal       TipAmount    { get; set; }
    }
}
