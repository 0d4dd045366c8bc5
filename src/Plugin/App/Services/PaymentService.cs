/*
 * Resolves a payment type by its key and caches the result per key so later lookups can reuse it.
 */
using System;
using System.Linq;
using LazyCache;
using Plugin.App.Interfaces;
using Plugin.Sdk.Extensions;
using Resto.Front.Api;
using Resto.Front.Api.Data.Payments;
using Serilog;

namespace Plugin.App.Services {
    public class PaymentService : IPaymentService {
        private readonly IAppCache                   _cache;
        private readonly IOperationService           _operationService;
        private readonly ILogger                     _logger;
        public PaymentService(IAppCache cache, IOperationService operationService, ILogger logger) {
            _cache            = cache;
            _operationService = operationService;
            _logger           = logger;
        }

        /// <summary>
        /// On a cache miss the factory walks every payment type and keeps the last one whose
        /// payment system key satisfies ToContains for paymentKey. The one-day sliding expiration
        /// is set only when some type matches, and each later cache hit within a day renews it.
        /// </summary>
        public IPaymentType GetPayment(string paymentKey) {
            return _cache.GetOrAdd(
                key: paymentKey,
                addItemFactory: cacheEntity => {
                    IPaymentType result = default!;
                    _operationService.GetPaymentTypes().ToList().ForEach(payment => {
                        if (_operationService.GetPaymentSystemKey(payment).ToContains(paymentKey)) {
                            cacheEntity.SlidingExpiration = TimeSpan.FromDays(1);
                            result                        = payment;
                        }
                    });
                    // Logs the name of the chosen type when it is added to the cache.
                    _logger.Information($"Add payment type [{result.Name}] to cache");
                    return result;
                }
            );
        }
    }
}
