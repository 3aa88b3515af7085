/*
 * Polls every 30 seconds and moves tracked delivery orders between the iiko front order and the
 * MasterDelivery service. The constructor maps each StatusOrder to a handler, and each tick passes
 * the handler the orders that IMDOrderStackService lists under that status. A handler reloads the
 * front order, checks for cancellation, asks MasterDelivery for its status and acts on the front
 * order. It then stores the new statuses with ChangeStatus or drops the order with RemoveStatus.
 * Delivery sources and payment types come from configuration and are replaced when it changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Plugin.App.Extensions;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using Plugin.Sdk.Services;
using Resto.Front.Api.Data.Orders;
using Client.MasterDelivery.Interfaces;
using Plugin.Sdk.Attributes;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Client.MasterDelivery.Enums;
using Client.MasterDelivery.Models;
using LazyCache;
using Plugin.Sdk.Interfaces;
using Resto.Front.Api;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Editors;
using Resto.Front.Api.Extensions;
using Resto.Front.Api.Data.Security;
using Serilog;

namespace Plugin.App.Workers
{
    [Precreation]
    public class MasterDeliveryOrderWorker : IWorker
    {
        private readonly ILogger _logger;
        private readonly IAppCache _cache;

        private readonly IMasterDeliveryClient _client;
        private readonly IMDOrderStackService _orderStackService;
        private readonly IOperationService _operationService;
        private readonly ICredentials _credentials;

        /// <summary>
        /// Origin names that an order must match before it is sent. An empty list turns the filter
        /// off. The whole list is replaced when the configuration changes.
        /// </summary>
        private List<string> _deliverySource = null!;
        /// <summary>
        /// Payment type names, compared case-insensitively, that make the outgoing order use
        /// card-terminal payment.
        /// </summary>
        private List<string> _paymentTypes = null!;

        /// <summary>
        /// One handler per StatusOrder key. Posted and PostedRepeat share OrderPostedHandler, and
        /// Canceled and CanceledDispatch share OrderCanceledHandler, so each of those handlers runs
        /// twice per tick on different lists.
        /// </summary>
        private readonly Dictionary<StatusOrder, OrderHandler> _orderHandlers;
        /// <summary>
        /// The Serilog named placeholders are filled in order by the five arguments passed at the
        /// log call in OrderCreateHandler.
        /// </summary>
        private readonly string _informationSendOrderToMd = "Заказ №{Number}, был передан в службу доставки, были присвоены следующие данные:\r\n[IIKO] Id - {IikoId}\r\n[IIKO] Status - {IikoStatus}\r\n[MasterDelivery] Id - {MdId}\r\n[MasterDelivery] Status - {MdStatus}";
        private readonly string _warningSendOrderToMd = "Заказ №{Number} не был обработан так как не удалось получить данные от службы MasterDelivery";

        /// <summary>
        /// Holds the polling subscription so that Dispose stops the timer.
        /// </summary>
        private readonly CompositeDisposable _disposable = new CompositeDisposable();

        public MasterDeliveryOrderWorker(ILogger logger, IMasterDeliveryClient client, IAppCache cache,
            IMDOrderStackService orderStackService, IOperationService operationService, ICredentials credentials,
            BaseConfigurationService<MasterDeliveryConfig> configurationService)
        {
            _logger = logger;
            _client = client;
            _cache = cache;
            _credentials = credentials;
            _operationService = operationService;
            _orderStackService = orderStackService;

            _orderHandlers = new Dictionary<StatusOrder, OrderHandler>()
            {
                { StatusOrder.Create, OrderCreateHandler },
                { StatusOrder.Posted, OrderPostedHandler},
                { StatusOrder.PostedRepeat, OrderPostedHandler },
                { StatusOrder.CourierAssigned, CourierAcceptedHandler },
                { StatusOrder.OrderReceivedByCourier, CourierReceivedOrderHandler},
                { StatusOrder.Problem, ProblemOrderHandler},
                { StatusOrder.Delivered, OrderDeliveredHandler},
                { StatusOrder.Canceled, OrderCanceledHandler},
                { StatusOrder.CanceledDispatch, OrderCanceledHandler},
                { StatusOrder.PaymentError, PaymentErrorHandler }
            };

            // The current configuration is read once here, so both lists are set before the first
            // tick. Null lists become empty lists, which means every source is allowed and no
            // payment type gets card-terminal payment.
            var config = configurationService.Get();

            _paymentTypes = config.PaymentTypes ?? new List<string>();
            _deliverySource = config.DeliverySources ?? new List<string>();

            // Null configurations are ignored. Each valid change swaps in new list references
            // rather than editing the old lists.
            configurationService.Changed
                .Where(q => q != null)
                .Subscribe(conf =>
                {
                    _paymentTypes = conf.PaymentTypes ?? new List<string>();
                    _deliverySource = conf.DeliverySources ?? new List<string>();
                });

            // On each 30-second tick the handlers run one after another on the timer's thread.
            // Every handler catches its exceptions per order, so one failing order does not stop
            // the others.
            Observable.Interval(TimeSpan.FromSeconds(30))
                .Subscribe(_ =>
                {
                    foreach (var pair in _orderHandlers)
                    {
                        pair.Value.Invoke(_orderStackService.GetListOrderInStatus(pair.Key));
                    }
                })
                .DisposeWith(_disposable);
        }

        /// <summary>
        /// Sends newly tracked orders to MasterDelivery. Cancelled orders are dropped, orders from
        /// sources outside the filter are skipped, and the rest are converted with ToMDOrder and
        /// created remotely. When creation returns an id, the statuses are stored.
        /// </summary>
        private void OrderCreateHandler(IReadOnlyList<MasterDeliveryOrder> deliveryOrders)
        {
            foreach (var orderData in deliveryOrders)
            {
                try
                {
                    var order = _operationService.GetDeliveryOrderById(orderData.IikoDeliveryOrderId);

                    // An order cancelled before it was sent is dropped from tracking. The log line
                    // is written only when the stack service confirms the removal.
                    if (order.DeliveryStatus.Equals(DeliveryStatus.Cancelled))
                    {
                        if (_orderStackService.RemoveStatus(orderData))
                        {
                            _logger.Information("Заказ №{Number} был выведен из обработки", order.Number);
                        }

                        continue;
                    }

                    // Example: with sources ["Site"], an order from "site" passes because the
                    // comparison ignores case. An order from "App" is skipped, is not removed, and
                    // is checked again on later ticks.
                    if (_deliverySource.Any() && !_deliverySource.Contains(order.OriginName,
                            StringComparer.CurrentCultureIgnoreCase))
                    {
                        continue;
                    }

                    var mdOrder = order.ToMDOrder();

                    // If no place id is found, the ArgumentException goes to the generic catch
                    // below and is recorded as a delivery problem.
                    mdOrder.PlaceId = _client.GetPlaceId(_operationService.GetDepartmentId()) ??
                                      throw new ArgumentException("Не удалось получить ID ресторана в Master Delivery");

                    // If one payment's type name is in the configured list, card-terminal payment
                    // is used. Otherwise the method chosen by ToMDOrder is kept.
                    if (order.Payments.Any(payment =>
                            _paymentTypes.Contains(payment.Type.Name, StringComparer.OrdinalIgnoreCase)))
                    {
                        mdOrder.Delivery.PaymentMethod = PaymentMethod.CardTerminal;
                    }

                    // The front status is set before the remote call. If CreateOrder returns null,
                    // ChangeStatus is never called, so this change is not passed to the stack
                    // service.
                    orderData.Status = order.DeliveryStatus;
                    orderData.MasterDeliveryId = _client.CreateOrder(mdOrder);

                    if (orderData.MasterDeliveryId != null)
                    {
                        // The stored MasterDelivery status is a StatusOrder, the same type that
                        // keys the handler table.
                        orderData.MasterDeliveryStatus = _client.CheckOrderStatus(orderData.MasterDeliveryId.Value);

                        _orderStackService.ChangeStatus(orderData);

                        _logger.Information(_informationSendOrderToMd,
                            order.Number, orderData.IikoDeliveryOrderId, orderData.Status,
                            orderData.MasterDeliveryId, orderData.MasterDeliveryStatus);
                    }
                    else
                    {
                        _logger.Warning(_warningSendOrderToMd, order.Number);
                    }
                }
                catch (Resto.Front.Api.Exceptions.EntityNotFoundException e)
                {
                    _logger.Error(e, "Не удалось зайти заказ - [{orderId}]", orderData.IikoDeliveryOrderId);
                    _orderStackService.RemoveStatus(orderData);
                }
                catch (Exception e)
                {
                    // Any other failure is recorded as a delivery problem with the exception
                    // message. The order is dropped only if recording succeeds; otherwise it stays
                    // and is retried on a later tick.
                    _logger.Error(e, "При обработке нового заказа произошел сбой: {exMessage}", e.Message);

                    if (_orderStackService.ChangeDeliveryProblem(orderData.IikoDeliveryOrderId, e.Message))
                    {
                        _orderStackService.RemoveStatus(orderData);
                    }
                }
            }
        }
        /// <summary>
        /// Watches posted orders and stores a new MasterDelivery status only when it differs from
        /// the stored one.
        /// </summary>
        private void OrderPostedHandler(IReadOnlyList<MasterDeliveryOrder> deliveryOrders)
        {
            foreach (var orderData in deliveryOrders)
            {
                try
                {
                    var order = _operationService.GetDeliveryOrderById(orderData.IikoDeliveryOrderId);

                    // IsCancelledOrder returns true only if it stored the cancelled state. On
                    // false, processing goes on as normal.
                    if (IsCancelledOrder(orderData, order)) continue;

                    if (orderData.MasterDeliveryId != null)
                    {
                        var statusMd = _client.CheckOrderStatus(orderData.MasterDeliveryId.Value);

                        // When the remote status has not changed, nothing is written, including
                        // the front status.
                        if (orderData.MasterDeliveryStatus == statusMd)
                            continue;

                        orderData.MasterDeliveryStatus = statusMd;
                        orderData.Status = order.DeliveryStatus;

                        _orderStackService.ChangeStatus(orderData);
                    }
                }
                catch (Resto.Front.Api.Exceptions.EntityNotFoundException e)
                {
                    _logger.Error(e, "Не удалось зайти заказ - [{orderId}]", orderData.IikoDeliveryOrderId);
                    _orderStackService.RemoveStatus(orderData);
                }
                catch (Exception e)
                {
                    // Unlike the create handler, failures here are recorded as delivery problems
                    // without a log entry.
                    if (_orderStackService.ChangeDeliveryProblem(orderData.IikoDeliveryOrderId, e.Message))
                    {
                        _orderStackService.RemoveStatus(orderData);
                    }
                }
            }
        }
        /// <summary>
        /// Handles orders with an assigned courier. The first time MasterDelivery reports
        /// CourierAssigned for a New front order, the cooking items are sent to the kitchen, and
        /// any change of courier is recorded.
        /// </summary>
        private void CourierAcceptedHandler(IReadOnlyList<MasterDeliveryOrder> deliveryOrders)
        {
            foreach (var orderData in deliveryOrders)
            {
                try
                {
                    var order = _operationService.GetDeliveryOrderById(orderData.IikoDeliveryOrderId);
                    if (IsCancelledOrder(orderData, order)) continue;

                    if (orderData.MasterDeliveryId != null)
                    {
                        // The courier is fetched before the status check, so this remote call
                        // happens on every tick, even when the status has moved on.
                        var courier = _client.GetCourier(orderData.MasterDeliveryId.Value);
                        var statusMd = _client.CheckOrderStatus(orderData.MasterDeliveryId.Value);

                        if (statusMd.Equals(StatusOrder.CourierAssigned))
                        {
                            if (order.DeliveryStatus.Equals(DeliveryStatus.New))
                            {
                                // Printing happens only while at least one item is still in Added
                                // status. This check guards against sending the same order to the
                                // kitchen again on later ticks.
                                if (order.Items.Any(q => q.Status.Equals(OrderItemStatus.Added)))
                                {
                                    var items = order.GetOrderCookingItems();
                                    // The confirm time is set before the items are printed.
                                    _operationService.ChangeDeliveryConfirmTime(DateTime.Now, order, _credentials);

                                    _operationService.PrintOrderItems(_credentials, order, items);
                                    _logger?.Information("Заказ №{Number} был передан на кухню", order.Number);

                                    // The order is reloaded so that the front status stored below
                                    // reflects the confirm and print steps.
                                    order = _operationService.GetDeliveryOrderById(orderData.IikoDeliveryOrderId);
                                }

                            }

                            // When the courier changes, the record is saved here and saved again
                            // below, so the courier id is stored even though the status write
                            // follows.
                            if (!orderData.CourierId.Equals(courier.CourierId))
                            {
                                orderData.CourierId = courier.CourierId;

                                _logger?.Information(
                                    "На заказ №{Number} назначен курьер {CourierName}, тел: {PhoneNumber}", order.Number,
                                    courier.CourierName, courier.PhoneNumber);

                                _orderStackService.ChangeStatus(orderData);
                            }
                        }

                        // The remote status is stored even when it is no longer CourierAssigned.
                        // The order is then listed under its new status.
                        orderData.MasterDeliveryStatus = statusMd;
                        orderData.Status = order.DeliveryStatus;

                        _orderStackService.ChangeStatus(orderData);
                    }
                }
                catch (Resto.Front.Api.Exceptions.EntityNotFoundException e)
                {
                    _logger.Error(e, "Не удалось зайти заказ - [{orderId}]", orderData.IikoDeliveryOrderId);
                    _orderStackService.RemoveStatus(orderData);
                }
                catch (Exception e)
                {
                    if (_orderStackService.ChangeDeliveryProblem(orderData.IikoDeliveryOrderId, e.Message))
                    {
                        _orderStackService.RemoveStatus(orderData);
                    }
                }
            }
        }
        /// <summary>
        /// Dispatches orders that MasterDelivery reports as picked up by the courier. New front
        /// orders are prepared for sending, and Waiting front orders get the cached courier and are
        /// sent.
        /// </summary>
        private void CourierReceivedOrderHandler(IReadOnlyList<MasterDeliveryOrder> deliveryOrders)
        {
            foreach (var orderData in deliveryOrders)
            {
                try
                {
                    var order = _operationService.GetDeliveryOrderById(orderData.IikoDeliveryOrderId);

                    if (IsCancelledOrder(orderData, order)) continue;

                    if (orderData.MasterDeliveryId != null)
                    {
                        var statusMd = _client.CheckOrderStatus(orderData.MasterDeliveryId.Value);

                        if (statusMd.Equals(StatusOrder.OrderReceivedByCourier))
                        {
                            var courier = _client.GetCourier(orderData.MasterDeliveryId.Value);
                            if (order.DeliveryStatus.Equals(DeliveryStatus.New))
                            {

                                // The order is reloaded after preparing. If preparing moves it to
                                // Waiting, the next block sends it in the same pass.
                                _operationService.PrepareDeliveryForSending(_credentials, order, false);
                                order = _operationService.GetDeliveryOrderById(order.Id);
                            }

                            if (order.DeliveryStatus.Equals(DeliveryStatus.Waiting))
                            {
                                // The courier assigned in the front comes from GetCourier using
                                // the cache, not from the MasterDelivery courier fetched above.
                                _operationService.ChangeDeliveryCourier(true, order, _operationService.GetCourier(_cache), _credentials);
                                order = _operationService.GetDeliveryOrderById(order.Id);

                                // SendDelivery gets the order reloaded after the courier change.
                                _operationService.SendDelivery(_credentials, order);
                            }

                            // Unlike the other log calls, this message uses positional
                            // placeholders.
                            _logger?.Information(
                                "Заказ №{0} был отправлен клиенту.\r\nКурьер - {1}\r\nТелефон - {2}", order.Number, courier.CourierName, courier.PhoneNumber);
                        }

                        orderData.MasterDeliveryStatus = statusMd;
                        orderData.Status = order.DeliveryStatus;

                        _orderStackService.ChangeStatus(orderData);
                    }
                }
                catch (Resto.Front.Api.Exceptions.EntityNotFoundException e)
                {
                    _logger.Error(e, "Не удалось зайти заказ - [{orderId}]", orderData.IikoDeliveryOrderId);
                    _orderStackService.RemoveStatus(orderData);
                }
                catch (Exception e)
                {
                    if (_orderStackService.ChangeDeliveryProblem(orderData.IikoDeliveryOrderId, e.Message))
                    {
                        _orderStackService.RemoveStatus(orderData);
                    }
                }
            }
        }
        /// <summary>
        /// Turns a MasterDelivery Problem status into a front delivery problem, using the remote
        /// order's cancel reason as the text.
        /// </summary>
        private void ProblemOrderHandler(IReadOnlyList<MasterDeliveryOrder> deliveryOrders)
        {
            foreach (var orderData in deliveryOrders)
            {
                try
                {
                    var order = _operationService.GetDeliveryOrderById(orderData.IikoDeliveryOrderId);

                    if (IsCancelledOrder(orderData, order)) continue;

                    if (orderData.MasterDeliveryId != null)
                    {
                        var statusMd = _client.CheckOrderStatus(orderData.MasterDeliveryId.Value);
                        // The remote order is fetched on every pass. If it is null, reading
                        // CancelReason throws, and the generic catch records that exception
                        // instead.
                        var mdOrder = _client.GetOrder(orderData.MasterDeliveryId.Value);

                        if (statusMd.Equals(StatusOrder.Problem))
                        {
                            if (_orderStackService.ChangeDeliveryProblem(orderData.IikoDeliveryOrderId,
                                    mdOrder.CancelReason))
                            {
                                // The order skips the status write only when both recording the
                                // problem and removing the order succeed. If either fails, the
                                // statuses are stored and the order is tried again on the next
                                // tick.
                                if (_orderStackService.RemoveStatus(orderData))
                                {
                                    continue;
                                }
                            }
                        }

                        orderData.Status = order.DeliveryStatus;
                        orderData.MasterDeliveryStatus = statusMd;

                        _orderStackService.ChangeStatus(orderData);
                    }
                }
                catch (Resto.Front.Api.Exceptions.EntityNotFoundException e)
                {
                    _logger.Error(e, "Не удалось зайти заказ - [{orderId}]", orderData.IikoDeliveryOrderId);
                    _orderStackService.RemoveStatus(orderData);
                }
                catch (Exception e)
                {
                    if (_orderStackService.ChangeDeliveryProblem(orderData.IikoDeliveryOrderId, e.Message))
                    {
                        _orderStackService.RemoveStatus(orderData);
                    }
                }
            }
        }
        /// <summary>
        /// Completes orders that MasterDelivery reports as delivered, but only while the front
        /// order is OnWay. If it is not OnWay yet, the order is kept and checked on every tick.
        /// </summary>
        private void OrderDeliveredHandler(IReadOnlyList<MasterDeliveryOrder> deliveryOrders)
        {
            foreach (var orderData in deliveryOrders)
            {
                try
                {
                    var order = _operationService.GetDeliveryOrderById(orderData.IikoDeliveryOrderId);

                    if (IsCancelledOrder(orderData, order)) continue;

                    if (orderData.MasterDeliveryId != null)
                    {
                        var statusMd = _client.CheckOrderStatus(orderData.MasterDeliveryId.Value);

                        if (statusMd.Equals(StatusOrder.Delivered))
                        {
                            if (order.DeliveryStatus.Equals(DeliveryStatus.OnWay))
                            {
                                // Marking the order delivered and setting its actual delivery time
                                // go into one edit session, so both are submitted together.
                                var editSession = _operationService.CreateEditSession();

                                editSession.SetDeliveryDelivered(order);
                                editSession.ChangeDeliveryActualDeliverTime(DateTime.Now, order);

                                _operationService.SubmitChanges(_credentials, editSession);

                                _logger?.Information("Заказ {0} был доставлен", order.Number);

                                // When removal fails, the code falls through and stores the
                                // statuses, so the order stays tracked.
                                if (_orderStackService.RemoveStatus(orderData))
                                {
                                    continue;
                                }
                            }
                        }

                        orderData.MasterDeliveryStatus = statusMd;
                        orderData.Status = order.DeliveryStatus;

                        _orderStackService.ChangeStatus(orderData);
                    }
                }
                catch (Resto.Front.Api.Exceptions.EntityNotFoundException e)
                {
                    _logger.Error(e, "Не удалось зайти заказ - [{orderId}]", orderData.IikoDeliveryOrderId);
                    _orderStackService.RemoveStatus(orderData);
                }
                catch (Exception e)
                {
                    if (_orderStackService.ChangeDeliveryProblem(orderData.IikoDeliveryOrderId, e.Message))
                    {
                        _orderStackService.RemoveStatus(orderData);
                    }
                }
            }
        }
        /// <summary>
        /// Cancels orders that MasterDelivery reports as cancelled. It does not call
        /// IsCancelledOrder, because cancelled front orders are exactly what this handler finishes.
        /// Orders without a MasterDelivery id are simply dropped.
        /// </summary>
        private void OrderCanceledHandler(IReadOnlyList<MasterDeliveryOrder> deliveryOrders)
        {
            foreach (var orderData in deliveryOrders)
            {
                try
                {
                    var order = _operationService.GetDeliveryOrderById(orderData.IikoDeliveryOrderId);

                    if (orderData.MasterDeliveryId != null)
                    {
                        var mdOrder = _client.GetOrder(orderData.MasterDeliveryId.Value);

                        // Only New front orders are cancelled in the front. On a retry after the
                        // front cancellation has already happened, only the remote cancel below
                        // runs.
                        if (order.DeliveryStatus.Equals(DeliveryStatus.New))
                        {
                            // A payment that has already been processed is flagged as a delivery
                            // problem with a cancellation prefix. The order is still cancelled
                            // afterwards.
                            if (order.Payments.Any(q => q.Status.Equals(PaymentStatus.Processed)))
                            {
                                _orderStackService.ChangeDeliveryProblem(orderData.IikoDeliveryOrderId,
                                    "ЗАКАЗ ОТМЕНЕН: " + mdOrder?.CancelReason );
                            }

                            // Only printed items that are not yet deleted need removing before the
                            // order can be cancelled.
                            var orderItems = order.Items
                                .Where(q => q.PrintTime != null && !q.Deleted)
                                .ToList();

                            if (orderItems.Count > 0)
                            {
                                var editSession = PluginContext.Operations.CreateEditSession();
                                // Uses the last active removal type without write-off. If there is
                                // none, Last throws, and the generic catch records the failure.
                                var removalType = PluginContext.Operations.GetActiveRemovalTypes()
                                                                .Last(rt => rt.WriteoffType == WriteoffType.WithoutWriteoff);
                                editSession.DeletePrintedOrderItems(mdOrder?.CancelReason, WriteoffOptions.WithoutWriteoff(removalType),
                                    order, orderItems);

                                PluginContext.Operations.SubmitChanges(_credentials, editSession);

                                // The order is reloaded so that CancelNewDelivery sees it without
                                // the deleted items.
                                order = PluginContext.Operations.GetDeliveryOrderById(order.Id);
                            }

                            // mdOrder is read with null-conditional access, so a missing remote
                            // order gives a null reason here rather than an exception.
                            _operationService.CancelNewDelivery(_credentials, order,
                                _operationService.GetCancelCause(_cache), mdOrder?.CancelReason);
                        }

                        // The order stops being tracked only after MasterDelivery accepts the
                        // cancel. If it does not, the cancel is tried again on the next tick.
                        if (_client.CancelOrder(orderData.MasterDeliveryId.Value, CancelCode.DeliveryAgencyCanceled,
                                order.CancelComment))
                        {
                            _orderStackService.RemoveStatus(orderData);
                        }
                    }
                    else
                    {
                        _orderStackService.RemoveStatus(orderData);
                    }
                }
                catch (Resto.Front.Api.Exceptions.EntityNotFoundException e)
                {
                    _logger.Error(e, "Не удалось зайти заказ - [{orderId}]", orderData.IikoDeliveryOrderId);
                    _orderStackService.RemoveStatus(orderData);
                }
                catch (Exception e)
                {
                    if (_orderStackService.ChangeDeliveryProblem(orderData.IikoDeliveryOrderId, e.Message))
                    {
                        _orderStackService.RemoveStatus(orderData);
                    }
                }
            }
        }
        /// <summary>
        /// Turns a MasterDelivery PaymentError status into a front delivery problem, using the
        /// remote cancel reason as the text.
        /// </summary>
        private void PaymentErrorHandler(IReadOnlyList<MasterDeliveryOrder> deliveryOrders)
        {
            foreach (var orderData in deliveryOrders)
            {
                try
                {
                    var order = _operationService.GetDeliveryOrderById(orderData.IikoDeliveryOrderId);

                    if (IsCancelledOrder(orderData, order)) continue;

                    if (orderData.MasterDeliveryId != null)
                    {
                        var statusMd = _client.CheckOrderStatus(orderData.MasterDeliveryId.Value);
                        var mdOrder = _client.GetOrder(orderData.MasterDeliveryId.Value);

                        if (statusMd.Equals(StatusOrder.PaymentError))
                        {
                            // Once the problem is recorded, the order is removed and the status
                            // write is skipped, whatever RemoveStatus returns.
                            if (_orderStackService.ChangeDeliveryProblem(orderData.IikoDeliveryOrderId, mdOrder.CancelReason))
                            {
                                _orderStackService.RemoveStatus(orderData);
                                continue;
                            }
                        }
                        
                        orderData.MasterDeliveryStatus = statusMd;
                        orderData.Status = order.DeliveryStatus;

                        _orderStackService.ChangeStatus(orderData);
                    }
                }
                catch (Resto.Front.Api.Exceptions.EntityNotFoundException e)
                {
                    _logger.Error(e,"Не удалось зайти заказ - [{orderId}]", orderData.IikoDeliveryOrderId);
                    _orderStackService.RemoveStatus(orderData);
                }
                catch (Exception e)
                {
                    if (_orderStackService.ChangeDeliveryProblem(orderData.IikoDeliveryOrderId, e.Message))
                    {
                        _orderStackService.RemoveStatus(orderData);
                    }
                }
            }
        }

        /// <summary>
        /// When the front order is cancelled, the record is marked CanceledDispatch and Cancelled
        /// and stored, which places it under a key that OrderCanceledHandler handles. Returns the
        /// result of ChangeStatus, or false if the order is not cancelled or an exception is caught
        /// and logged.
        /// </summary>
        private bool IsCancelledOrder(MasterDeliveryOrder orderData, IDeliveryOrder order)
        {
            try
            {
                if (order.DeliveryStatus.Equals(DeliveryStatus.Cancelled))
                {
                    orderData.MasterDeliveryStatus = StatusOrder.CanceledDispatch;
                    orderData.Status = DeliveryStatus.Cancelled;

                    return _orderStackService.ChangeStatus(orderData);
                }

                return false;
            }
            catch (Exception e)
            {
                _logger?.Error(e, "При переводе заказа №{Number} в статус отмены произошел сбой: {exMessage}", order.Number, e.Message);
                return false;
            }
        }
        /// <summary>
        /// Stops the 30-second polling timer.
        /// </summary>
        public void Dispose()
        {
            _disposable?.Dispose();
        }

        /// <summary>
        /// Signature shared by every entry in the handler table. Each call receives the orders
        /// listed under one status.
        /// </summary>
        private delegate void OrderHandler(IReadOnlyList<MasterDeliveryOrder> deliveryOrders);
    }
}
