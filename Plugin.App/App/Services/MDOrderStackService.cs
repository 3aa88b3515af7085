/*
 * Watches iiko delivery-order notifications and keeps an in-memory set of the delivery orders the
 * plug-in carries into Master Delivery, keyed by iiko order id. A notified order is taken in only
 * while it is in DeliveryStatus.New and ready under the configured send rule, and then only once;
 * it enters with Master Delivery status Create. Other components poll orders by status with
 * GetListOrderInStatus, store updated records with ChangeStatus and drop them with RemoveStatus.
 * Problem marks go to iiko through the operation service with the plug-in's credentials. Dispose
 * ends the notification subscription.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Client.MasterDelivery.Enums;
using Client.MasterDelivery.Models;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using Plugin.Sdk.Services;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Extensions;
using Serilog;

namespace Plugin.App.Services
{
    /// <summary>
    /// Доставочные заказы, которые ведёт плагин, по статусам Master Delivery.
    /// Новый доставочный заказ iiko попадает в <see cref="StatusOrder.Create"/> один раз, когда доходит до статуса из
    /// <see cref="MasterDeliveryConfig.SendOrderInStatus"/>: created - заказ создан, placed - блюда переданы на кухню
    /// </summary>
    public class MDOrderStackService : IMDOrderStackService, IDisposable
    {
        private readonly ILogger _logger;
        private readonly IOperationService _operationService;
        private readonly ICredentials _credentials;
        private readonly BaseConfigurationService<MasterDeliveryConfig> _configurationService;
        private readonly IDisposable _subscription;

        /// <summary>
        /// Holds the current record for each tracked order; ChangeStatus replaces the whole record
        /// rather than merging fields.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, MasterDeliveryOrder> _orders = new ConcurrentDictionary<Guid, MasterDeliveryOrder>();
        /// <summary>
        /// Ids that were ever accepted. Nothing removes entries, so an order dropped with
        /// RemoveStatus is not taken in again by a later notification.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, bool> _accepted = new ConcurrentDictionary<Guid, bool>();

        public MDOrderStackService(ILogger logger, IOperationService operationService, ICredentials credentials,
            INotificationService notificationService, BaseConfigurationService<MasterDeliveryConfig> configurationService)
        {
            _logger = logger;
            _operationService = operationService;
            _credentials = credentials;
            _configurationService = configurationService;

            _subscription = notificationService.DeliveryOrderChanged.Subscribe(OnDeliveryOrderChanged);
        }

        private void OnDeliveryOrderChanged(IDeliveryOrder order)
        {
            // With placed, the order is ready once any item has a PrintTime, for example one of
            // three dishes printed. With created, it is ready at once.
            var ready = _configurationService.Get().SendOrderInStatus != SendOrderInStatus.placed
                        || order.Items.Any(q => q.PrintTime != null);

            // TryAdd is checked last, so an id is marked accepted only when the order is New and
            // ready; an earlier, unready notification leaves it free to be accepted later.
            if (!order.DeliveryStatus.Equals(DeliveryStatus.New) || !ready || !_accepted.TryAdd(order.Id, true))
            {
                return;
            }

            ChangeStatus(new MasterDeliveryOrder
            {
                IikoDeliveryOrderId = order.Id,
                MasterDeliveryStatus = StatusOrder.Create,
                Status = order.DeliveryStatus
            });
            _logger.Information("Заказ №{Number} принят к передаче в Master Delivery", order.Number);
        }

        /// <summary>
        /// Returns a snapshot list; records whose MasterDeliveryStatus is null never match.
        /// </summary>
        public IReadOnlyList<MasterDeliveryOrder> GetListOrderInStatus(StatusOrder status) =>
            _orders.Values.Where(q => q.MasterDeliveryStatus == status).ToList();

        public bool ChangeStatus(MasterDeliveryOrder order)
        {
            // The indexer adds or overwrites, so this always succeeds and returns true.
            _orders[order.IikoDeliveryOrderId] = order;
            return true;
        }

        /// <summary>
        /// Returns false when the order was not being tracked.
        /// </summary>
        public bool RemoveStatus(MasterDeliveryOrder order) => _orders.TryRemove(order.IikoDeliveryOrderId, out _);

        public bool ChangeDeliveryProblem(Guid iikoDeliveryOrderId, string problem)
        {
            // Any exception, from the lookup or from setting the problem, is logged and turned
            // into false.
            try
            {
                var order = _operationService.GetDeliveryOrderById(iikoDeliveryOrderId);
                _operationService.ChangeDeliveryProblem(_credentials, order, true, problem);
                _logger.Warning("Заказ №{Number} отмечен проблемным: {Problem}", order.Number, problem);
                return true;
            }
            catch (Exception e)
            {
                _logger.Error(e, "Не удалось отметить проблему на заказе [{orderId}]: {exMessage}", iikoDeliveryOrderId, e.Message);
                return false;
            }
        }

        public void Dispose()
        {
            _subscription.Dispose();
        }
    }
}
