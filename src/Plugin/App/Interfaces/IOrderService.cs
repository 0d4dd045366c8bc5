/*
 * Reads an order's external data under a key, typed as T.
 */
using System;

namespace Plugin.App.Interfaces {
    public interface IOrderService : IDisposable {
        T? GetExternalData<T>(Guid orderId, string key);
    }
}
