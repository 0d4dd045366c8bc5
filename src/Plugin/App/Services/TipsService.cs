/*
 * Attaches a tip to an order as a donation in three steps that share one stored TipsInformation.
 * IsConfigurePluginTips finds the tip payment type and a donation type compatible with the order
 * and stores them. AddTipsInfo then sets the amount. AddTipsToOrder replaces any existing tip
 * payments with a new donation and clears the stored state. The state belongs to the service
 * instance, not to an order, so a new setup overwrites the previous one, and every method catches
 * exceptions, logs them and returns false.
 */
using System;
using System.Linq;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Security;
using Serilog;

namespace Plugin.App.Services {
    public class TipsService : ITipsService {
        private readonly ILogger           _logger;
        private readonly ICredentials      _credentials;
        private readonly IPaymentService   _paymentService;
        private          TipsInformation?  _tipsInformation;

        public TipsService(ILogger logger, ICredentials credentials, IPaymentService paymentService) {
            _logger         = logger;
            _credentials    = credentials;
            _paymentService = paymentService;
        }

        /// <summary>
        /// Returns true only when the tip payment type resolves and one of the order's compatible
        /// donation types lists it; the first such donation type is stored.
        /// </summary>
        public bool IsConfigurePluginTips(IOperationService operationService, Guid orderId) {
            try {
                var order          = operationService.GetOrderById(orderId);
                var donationsTypes = operationService.GetDonationTypesCompatibleWith(order);
                var tip            = _paymentService.GetPayment(GeneralConstantsService.PaymentTipKey);
                if (tip is not null) {
                    var donation = donationsTypes?.FirstOrDefault(q => q.PaymentTypes.Any(p => p.Id.Equals(tip.Id)));
                    if (donation is not null) {
                        _tipsInformation = new TipsInformation {
                            OrderId      = orderId,
                            DonationType = donation,
                            PaymentType  = tip,
                        };
                        _logger.Information("Register tip info:\r\n {@tip}", _tipsInformation);
                        return true;
                    }
                }
                return false;
            } catch (Exception e) {
                _logger.Warning(e, e.Message);
                return false;
            }
        }

        public bool AddTipsToOrder(IOperationService operationService, Guid orderId) {
            try {
                if (_tipsInformation is not null) {
                    var order = operationService.GetOrderById(orderId);
                    // Each earlier payment of the tip type is deleted first, and the order is
                    // re-read after every deletion so the next call receives its current state.
                    foreach (var item in order.Payments.Where(q => q.Type.Id.Equals(_tipsInformation.PaymentType.Id))) {
                        operationService.DeleteDonation(_credentials, order, item);
                        order = operationService.GetOrderById(orderId);
                    }
                    operationService.AddDonation(_credentials, order, _tipsInformation.DonationType, _tipsInformation.PaymentType,
                        amount: _tipsInformation.TipAmount);
                    _logger.Information("Add donation amount: {0} to order {1}", _tipsInformation.TipAmount, order.Number);
                    // Clearing the state means a second call without a new setup returns false.
                    _tipsInformation = null;
                    return true;
                }
                return false;
            }
            catch (Exception e) {
                _logger.Warning(e, e.Message);
                return false;
            }
        }

        /// <summary>
        /// Needs a prior successful IsConfigurePluginTips; without it the thrown exception is
        /// logged and false is returned. The orderId argument appears only in the log.
        /// </summary>
        public bool AddTipsInfo(Guid orderId, decimal tipsAmount) {
            try {
                if (_tipsInformation is not null) {
                    _tipsInformation.TipAmount = tipsAmount;
                    _logger.Information("Add amount tip {0} to order {1}", tipsAmount, orderId);
                    return true;
                }

                throw new NullReferenceException("Not tip info");
            } catch (Exception e) {
                _logger.Error(e, e.Message);
                return false;
            }
        }
    }
}
