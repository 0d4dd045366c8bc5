/*
 * Opens the configuration dialog, or the tips dialog for an order.
 */
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;

namespace Plugin.App.Interfaces {
    public interface IViewService {
        void ShowConfiguration(IViewManager viewManager);
        void ShowTips(IOrder order);
    }
}
