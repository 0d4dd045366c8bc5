/*
 * Queues requests to attach or delete JSON external data on orders and applies them in batches.
 * Requests arrive on RxOrderSubject.ExternalData and are routed by their Operation through a
 * dispatch table into an add list or a remove list, each holding at most one entry per order. A
 * five-second timer writes pending additions before pending removals and drops only the entries
 * that succeeded, so failed ones are retried on the next tick. Event handling and the timer share
 * one lock, so the lists are never changed from two threads at once. GetExternalData reads stored
 * data back and deserializes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using Newtonsoft.Json;
using Plugin.App.Enums;
using Plugin.App.Helpers;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using Plugin.Sdk.Attributes;
using Plugin.Sdk.Extensions;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Extensions;
using Serilog;

namespace Plugin.App.Services {
    [Precreation]
    public class OrderService : IOrderService {
        #region Private

        /// <summary>
        /// Signature shared by the add and remove handlers kept in the dispatch table.
        /// </summary>
        private delegate void OperationHandler(OrderExternalData data);

        /// <summary>
        /// Holds the event and timer subscriptions, and Dispose releases both.
        /// </summary>
        private readonly CompositeDisposable               _disposables = new();
        /// <summary>
        /// Pending additions stay here until AddOrderExternalData succeeds for them; the list is
        /// read and changed only under _gate.
        /// </summary>
        private readonly List<OrderExternalData>           _orderExternalDataAddList    = new();
        private readonly List<OrderExternalData>           _orderExternalDataRemoveList = new();
        private readonly IOperationService                 _operationService;
        private readonly ICredentials                      _credentials;
        private readonly ILogger                           _logger;
        /// <summary>
        /// Maps each operation to its handler; an operation with no entry is ignored.
        /// </summary>
        private readonly Dictionary<ExternalDataOperation, OperationHandler> _operation;
        private readonly object                            _gate = new();

        #endregion

        #region Public

        public OrderService(ILogger logger, ICredentials credentials, IOperationService operationService, INotificationService notificationService) {
            _logger           = logger;
            _operationService = operationService;
            _credentials      = credentials;
            // Synchronize(_gate) makes an incoming request wait while a timer tick is walking the
            // lists, and the reverse.
            RxOrderSubject.ExternalData.Synchronize(_gate).Subscribe(OperationExternalDataHandler).DisposeWith(_disposables);
            _operation = new Dictionary<ExternalDataOperation, OperationHandler>() {
                { ExternalDataOperation.Add, AddExternalDataHandler },
                { ExternalDataOperation.Remove, RemoveExternalDataHandler }
            };
            // Each tick processes additions first and then removals, under the same lock as
            // incoming requests.
            Observable.Interval(TimeSpan.FromSeconds(5))
                      .Synchronize(_gate)
                      .Subscribe(
                           _ => {
                               WriteExternalData();
                               RemoveExternalData();
                           })
                      .DisposeWith(_disposables);
        }

        private void WriteExternalData() {
            var addedList = new List<OrderExternalData>();
            foreach (var data in _orderExternalDataAddList) {
                try {
                    // A missing order becomes an exception, so the entry is logged and stays
                    // queued for the next tick.
                    var order = _operationService.TryGetOrderById(data.OrderId) ?? throw new ArgumentNullException();
                    _operationService.AddOrderExternalData(
                        data.Key,
                        data.ExternalData.ToJson(Formatting.Indented),
                        false,
                        order,
                        _credentials
                    );
                    _logger.Information("Adding external data to order - №{0} is success", order.Number);
                    addedList.Add(data);
                } catch (Exception e) {
                    _logger.Error(e, "There was a problem adding external data: {exMessage}", e.Message);
                }
            }

            // Successful entries are removed only after the loop, because changing a List while it
            // is being enumerated throws.
            if (addedList.Count > 0) {
                _orderExternalDataAddList.Remove(addedList);
            }
        }

        private void RemoveExternalData() {
            var removedList = new List<OrderExternalData>();
            foreach (var data in _orderExternalDataRemoveList) {
                try {
                    var order = _operationService.TryGetOrderById(data.OrderId) ?? throw new ArgumentNullException();
                    _operationService.DeleteOrderExternalData(
                        data.Key,
                        order,
                        _credentials
                    );
                    _logger.Information("Remove external data to order - №{0} is success", order.Number);
                    removedList.Add(data);
                } catch (Exception e) {
                    _logger.Error(e, "There was a problem Removing external data: {exMessage}", e.Message);
                }
            }

            if (removedList.Count > 0) {
                _orderExternalDataRemoveList.Remove(removedList);
            }
        }

        private void OperationExternalDataHandler(OrderExternalData data) {
            if (_operation.ContainsKey(data.Operation)) {
                _operation[data.Operation].Invoke(data);
            }
        }

        /// <summary>
        /// Only one pending addition is kept per order. A later request for an order that is
        /// already queued is dropped, even with a different key or payload, until the first one is
        /// written and removed.
        /// </summary>
        private void AddExternalDataHandler(OrderExternalData data) {
            if (!_orderExternalDataAddList.Any(q => q.OrderId.Equals(data.OrderId))) {
                _orderExternalDataAddList.Add(data);
            }
        }

        private void RemoveExternalDataHandler(OrderExternalData data) {
            if (!_orderExternalDataRemoveList.Any(q => q.OrderId.Equals(data.OrderId))) {
                _orderExternalDataRemoveList.Add(data);
            }
        }

        /// <summary>
        /// Looks up the order and the value stored under key, then deserializes that value into T.
        /// A missing order, a missing key or a JSON error is logged and yields default, for example
        /// null for a class type.
        /// </summary>
        public T? GetExternalData<T>(Guid orderId, string key) {
            try {
                var order = _operationService.TryGetOrderById(orderId) ?? throw new ArgumentNullException();
                var json  = _operationService.TryGetOrderExternalDataByKey(order, key) ?? throw new ArgumentNullException();
                _logger.Information("Get external data:\r\n{0}", json);
                return JsonConvert.DeserializeObject<T>(json);
            } catch (Exception e) {
                _logger?.Error(e, e.Message);
                return default;
            }

        }

        public void Dispose() {
            _disposables?.Dispose();
        }

        #endregion
    }
}
