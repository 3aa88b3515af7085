/*
 * Tests how the plug-in relays front delivery orders to the delivery server and back, plus the
 * rules it applies along the way. RelayTests, CancellationTests, ProblemTests and SettingsTests
 * share PluginEnvironment.Instance. Each adds its own orders to the shared host and changes their
 * status on the server through the client. It then waits with Eventually until the plug-in updates
 * the host order or drops it from the stack. RuleTests build a fresh host, settings service and
 * cache for each test and call the stack, the order mapping and the lookup extensions directly,
 * with no container or timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Client.MasterDelivery.Enums;
using Client.MasterDelivery.Models;
using Client.MasterDelivery.Models.Order;
using LazyCache;
using Plugin.App.Extensions;
using Plugin.App.Services;
using Plugin.Sdk.Services;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Host;
using Xunit;
using static Program.Tests.PluginEnvironment;

namespace Program.Tests
{
    // The classes run side by side on the shared plug-in, each following its own orders through the worker's 30 s ticks.

    public class RelayTests
    {
        [Fact]
        public async Task NewOrder_IsCreatedInMasterDelivery_AndFollowedToTheDoor()
        {
            var env = Instance;
            // A card-paid order from the listed source, so it is sent as soon as the worker next
            // ticks.
            var (order, mdId) = await env.SendToMasterDelivery(NewOrder(env.Host, Site, CardPayment));

            var mdOrder = env.MasterDelivery.GetOrder(mdId);
            Assert.Equal(order.Id, mdOrder.OrderId);
            Assert.Equal(env.MasterDelivery.GetPlaceId(DepartmentId.ToString()), mdOrder.PlaceId);
            Assert.Equal(PaymentMethod.CardTerminal, mdOrder.Delivery.PaymentMethod);

            env.MasterDelivery.UpdateOrder(mdId, new UpdateOrderEntity { Status = StatusOrder.CourierAssigned });
            // The tracked entry takes the server's courier; by this point every item is expected
            // to be printed and the order confirmed.
            await Eventually(() => env.Followed(order.Id).CourierId == env.MasterDelivery.GetCourier(mdId).CourierId);
            Assert.All(order.Items, item => Assert.Equal(OrderItemStatus.Printed, item.Status));
            Assert.NotNull(order.ConfirmTime);

            // Once the courier picks the order up, the delivery is on its way, with the ordinary
            // courier-role user set as courier, not the system one.
            env.MasterDelivery.UpdateOrder(mdId, new UpdateOrderEntity { Status = StatusOrder.OrderReceivedByCourier });
            await Eventually(() => order.DeliveryStatus == DeliveryStatus.OnWay);
            Assert.Equal("Курьер Master Delivery", order.Courier.Name);

            env.MasterDelivery.UpdateOrder(mdId, new UpdateOrderEntity { Status = StatusOrder.Delivered });
            // Delivered ends tracking: the entry leaves every status list, so Followed returns
            // null.
            await Eventually(() => env.Followed(order.Id) == null);
            Assert.Equal(DeliveryStatus.Delivered, order.DeliveryStatus);
            Assert.NotNull(order.ActualDeliverTime);
        }
    }

    public class CancellationTests
    {
        [Fact]
        public async Task CancelledInMasterDelivery_CancelsTheDelivery_AndCancelledInIiko_CancelsItInMasterDelivery()
        {
            var env = Instance;
            var (byMasterDelivery, mdId) = await env.SendToMasterDelivery(NewOrder(env.Host, Site, "Наличные"));
            var (byIiko, iikoMdId) = await env.SendToMasterDelivery(NewOrder(env.Host, Site, "Наличные"));

            // Printing first gives this order cooking items, which the cancel from the server must
            // then delete with a removal type.
            env.Host.PrintOrderItems(null, byMasterDelivery, byMasterDelivery.Items.Cast<IOrderCookingItem>());
            env.MasterDelivery.UpdateOrder(mdId, new UpdateOrderEntity { Status = StatusOrder.Canceled, CancelReason = "Гость не отвечает" });
            // The server is expected to receive this comment as CancelReason with the
            // DeliveryAgencyCanceled code.
            env.Host.CancelNewDelivery(null, byIiko, env.Host.CancelCauses[0], "Гость отказался");
            await Eventually(() => env.Followed(byMasterDelivery.Id) == null && env.Followed(byIiko.Id) == null);

            Assert.Equal(DeliveryStatus.Cancelled, byMasterDelivery.DeliveryStatus);
            // With both host causes present, the plug-in uses "Другое", matching GetCancelCause in
            // RuleTests, and the server's reason becomes the cancel comment.
            Assert.Equal("Другое", byMasterDelivery.CancelCause.Name);
            Assert.Equal("Гость не отвечает", byMasterDelivery.CancelComment);
            Assert.All(byMasterDelivery.Items, item => Assert.True(((CookingItem)item).Deleted));
            Assert.Equal("Без списания", ((CookingItem)byMasterDelivery.Items[0]).RemovalType.Name);

            var cancelledInIiko = env.MasterDelivery.GetOrder(iikoMdId);
            Assert.Equal(StatusOrder.Canceled, cancelledInIiko.Status);
            Assert.Equal(CancelCode.DeliveryAgencyCanceled, cancelledInIiko.CancelCode);
            Assert.Equal("Гость отказался", cancelledInIiko.CancelReason);
        }
    }

    public class ProblemTests
    {
        [Fact]
        public async Task ProblemOrPaymentErrorInMasterDelivery_MarksTheDeliveryWithTheReason()
        {
            var env = Instance;
            var (problem, problemMdId) = await env.SendToMasterDelivery(NewOrder(env.Host, Site, "Наличные"));
            var (paymentError, paymentErrorMdId) = await env.SendToMasterDelivery(NewOrder(env.Host, Site, CardPayment));

            // CancelReason carries the explanation for Problem and PaymentError too; the plug-in
            // is expected to copy it into the host order's Problem text and stop tracking the
            // order.
            env.MasterDelivery.UpdateOrder(problemMdId, new UpdateOrderEntity { Status = StatusOrder.Problem, CancelReason = "Курьер не нашёл адрес" });
            env.MasterDelivery.UpdateOrder(paymentErrorMdId, new UpdateOrderEntity { Status = StatusOrder.PaymentError, CancelReason = "Карта отклонена" });
            await Eventually(() => env.Followed(problem.Id) == null && env.Followed(paymentError.Id) == null);

            Assert.True(problem.HasProblem);
            Assert.Equal("Курьер не нашёл адрес", problem.Problem);
            Assert.True(paymentError.HasProblem);
            Assert.Equal("Карта отклонена", paymentError.Problem);
        }
    }

    public class SettingsTests
    {
        [Fact]
        public async Task SavedSettings_AreReadAfterARestart_AndReachTheWorker()
        {
            var env = Instance;
            Assert.Contains("Master Delivery", env.Host.PluginsMenu.Keys);
            var kiosk = env.Host.AddDeliveryOrder(NewOrder(env.Host, "Киоск", "Наличные"));
            // Waiting for a Site order lets a worker tick pass over the kiosk order too;
            // Followed(kiosk.Id) must be non-null here, or the next line throws.
            await env.SendToMasterDelivery(NewOrder(env.Host, Site, "Наличные"));
            Assert.Null(env.Followed(kiosk.Id).MasterDeliveryId);

            var service = env.Container.Resolve<BaseConfigurationService<MasterDeliveryConfig>>();
            var config = service.Get();
            // Only DeliverySources changes; every other field is copied from the current settings,
            // so the save does not reset them.
            service.Save(new MasterDeliveryConfig
            {
                Server = config.Server,
                Token = config.Token,
                DeliverySources = new List<string> { Site, "Киоск" },
                PaymentTypes = config.PaymentTypes,
                SendOrderInStatus = config.SendOrderInStatus
            });

            // A new service on the same host, with its own cache, can see the change only through
            // what Save wrote to the host, which is what a restart would read.
            var restarted = new MasterDeliveryConfigurationService(env.Host, NewCache(), null).Get();
            Assert.Equal(new[] { Site, "Киоск" }, restarted.DeliverySources);
            Assert.Equal(config.Server, restarted.Server);
            // The running worker picks up the new source list and sends the kiosk order without a
            // restart.
            await Eventually(() => env.Followed(kiosk.Id)?.MasterDeliveryId != null);
        }

        [Fact]
        public void FirstStart_ReadsTheBaseSettings_WithEveryList()
        {
            // A new host has an empty ConfigsDirectory, so Get returns the base settings, with
            // empty lists rather than null ones.
            var config = new MasterDeliveryConfigurationService(NewHost(), NewCache(), null).Get();

            Assert.Empty(config.DeliverySources);
            Assert.Empty(config.PaymentTypes);
            Assert.Equal(SendOrderInStatus.created, config.SendOrderInStatus);
        }
    }

    public class RuleTests
    {
        [Theory]
        [InlineData(SendOrderInStatus.created, 1)]
        [InlineData(SendOrderInStatus.placed, 0)]
        public void Stack_TakesAnOrderOnce_WhenNew_OrWhenItsItemsWentToTheKitchen(SendOrderInStatus sendOrderInStatus, int takenWhenNew)
        {
            // With created, the order is taken as soon as it is added (count 1); with placed it is
            // not (count 0). In both cases, printing the items leaves it taken exactly once.
            var host = NewHost();
            var configuration = new MasterDeliveryConfigurationService(host, NewCache(), null);
            configuration.Save(new MasterDeliveryConfig { SendOrderInStatus = sendOrderInStatus });
            var stack = new MDOrderStackService(Serilog.Core.Logger.None, host, null, host, configuration);

            var order = host.AddDeliveryOrder(NewOrder(host, Site, "Наличные"));
            Assert.Equal(takenWhenNew, stack.GetListOrderInStatus(StatusOrder.Create).Count);

            host.PrintOrderItems(null, order, order.Items.Cast<IOrderCookingItem>());
            var taken = Assert.Single(stack.GetListOrderInStatus(StatusOrder.Create));
            Assert.Equal(order.Id, taken.IikoDeliveryOrderId);

            // Once removed, a later change to the order, here its confirm time, must not bring it
            // back into Create.
            stack.RemoveStatus(taken);
            host.ChangeDeliveryConfirmTime(DateTime.Now, order, null);
            Assert.Empty(stack.GetListOrderInStatus(StatusOrder.Create));
        }

        [Fact]
        public void ToMDOrder_ChoosesThePaymentMethodByKind_AndPricesEachItemAtItsCost()
        {
            var host = NewHost();
            // The method follows the payment type's kind, not its name: a cash-kind type gives
            // cash.
            Assert.Equal(PaymentMethod.cash, NewOrder(host, Site, "Наличные").ToMDOrder().Delivery.PaymentMethod);

            var unpaid = NewOrder(host, Site, "Наличные");
            unpaid.Payments.Clear();
            Assert.Equal(PaymentMethod.other, unpaid.ToMDOrder().Delivery.PaymentMethod);

            var card = NewOrder(host, Site, CardPayment).ToMDOrder();
            Assert.Equal(PaymentMethod.terminal, card.Delivery.PaymentMethod);
            // Each price is the item's Cost, not a unit price: the pizza with Amount 2 and Cost
            // 1100 is priced 1100, not 550.
            Assert.Equal(new long[] { 1100, 750 }, card.Products.Select(p => p.Price));
            Assert.Equal(new[] { "Маргарита", "Половинки" }, card.Products.Select(p => p.Name));
        }

        [Fact]
        public void GetCourier_IsTheUserWithTheCourierRole_ElseFails()
        {
            var host = NewHost();
            // A fresh cache on each call keeps an earlier answer from being reused after the
            // host's users change.
            Assert.Equal("Курьер Master Delivery", host.GetCourier(NewCache()).Name);

            host.Users.RemoveAll(u => u.Name == "Курьер Master Delivery");
            // With only the system courier left, no courier is found and the lookup throws
            // ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => host.GetCourier(NewCache()));
        }

        [Fact]
        public void GetCancelCause_IsTheOnlyOne_ElseOther_ElseRestaurantDataRemoval()
        {
            var host = NewHost();
            Assert.Equal("Другое", host.GetCancelCause(NewCache()).Name);

            host.CancelCauses.RemoveAll(c => c.Name == "Другое");
            host.CancelCauses.Add(new Named("Гость передумал"));
            // Without "Другое", and with more than one cause, the restaurant-data-removal cause is
            // used.
            Assert.Equal("Удаление данных в ресторане", host.GetCancelCause(NewCache()).Name);

            host.CancelCauses.RemoveAll(c => c.Name != "Гость передумал");
            // A single remaining cause is used, whatever its name.
            Assert.Equal("Гость передумал", host.GetCancelCause(NewCache()).Name);
        }
    }
}
