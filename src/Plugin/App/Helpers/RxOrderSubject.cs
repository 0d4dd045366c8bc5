/*
 * A single process-wide Subject through which OrderExternalData changes reach their subscribers.
 */
using System.Reactive.Subjects;
using Plugin.App.Models;

namespace Plugin.App.Helpers {
    public static class RxOrderSubject {
        public static Subject<OrderExternalData> ExternalData { get; } = new();
    }
}
