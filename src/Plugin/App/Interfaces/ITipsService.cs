/*
 * Tip operations on an order addressed by id; each one reports its result as a bool.
 */
using System;
using Resto.Front.Api;

namespace Plugin.App.Interfaces {
    public interface ITipsService {
        bool IsConfigurePluginTips(IOperationService operationService, Guid orderId);
        bool AddTipsToOrder(IOperationService operationService, Guid orderId);
        bool AddTipsInfo(Guid orderId, decimal tipsAmount);
    }
}
