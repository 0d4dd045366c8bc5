/*
 * A keyed, untyped value that is added to or removed from one order's external data.
 */
using System;
using Plugin.App.Enums;

namespace Plugin.App.Models {
    public class OrderExternalData {
        public Guid                  OrderId      { get; set; }
        public string                Key          { get; set; } = string.Empty;
        public object                ExternalData { get; set; } = default!;
        public ExternalDataOperation Operation    { get; set; }
    }
}
