using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Client.MasterDelivery.Enums;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using Resto.Front.Api;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Extensions;
using Serilog;

namespace Plugin.App.Services
{
    /// <summary>
    /// Доставочные заказы, которые ведёт плагин, по статусам Master Delivery
    /// </summary>
    public class MDOrderStackService : IMDOrderStackService
    {
        private readonly ILogger _logger;
        private readonly IOperationService _operationService;
        private readonly ICredentials _credentials;

        private readonly ConcurrentDictionary<Guid, MasterDeliveryOrder> _orders = new ConcurrentDictionary<Guid, MasterDeliveryOrder>();

        public MDOrderStackService(ILogger logger, IOperationService operationService, ICredentials credentials)
        {
            _logger = logger;
            _operationService = operationService;
            _credentials = credentials;
        }

        public IReadOnlyList<MasterDeliveryOrder> GetListOrderInStatus(StatusOrder status) =>
            _orders.Values.Where(q => q.MasterDeliveryStatus == status).ToList();

        public bool ChangeStatus(MasterDeliveryOrder order)
        {
            _orders[order.IikoDeliveryOrderId] = order;
            return true;
        }

        public bool RemoveStatus(MasterDeliveryOrder order) => _orders.TryRemove(order.IikoDeliveryOrderId, out _);

        public bool ChangeDeliveryProblem(Guid iikoDeliveryOrderId, string problem)
        {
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
    }
}
