// Stand-in for the iikoFront host program: a plain in-memory host for running the plug-in without iikoFront.
// It keeps delivery orders, users and roles, payment types, cancel causes and removal types in lists,
// changes an order the way each operation's name says and tells subscribers about every change.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Editors;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;

namespace Resto.Front.Api.Host
{
    /// <summary>
    /// Every change goes through Change, which finds the stored order by Id, applies the edit under
    /// the list lock, bumps Revision and then publishes the order on DeliveryOrderChanged. Edit
    /// sessions only queue closures until SubmitChanges runs them in order. Credentials are ignored
    /// here, so any user may do anything, unlike iikoFront, which checks the user's rights.
    /// PrepareDeliveryForSending ignores printBill, and ChangeDeliveryCourier ignores force.
    /// </summary>
    public class FrontHost : IOperationService, INotificationService, IPluginIntegrationService, ILog
    {
        private readonly Subject<IDeliveryOrder> _changed = new Subject<IDeliveryOrder>();

        public List<DeliveryOrder> Orders { get; } = new List<DeliveryOrder>();
        public List<User> Users { get; } = new List<User>();
        public List<PaymentType> PaymentTypes { get; } = new List<PaymentType>();
        public List<Named> CancelCauses { get; } = new List<Named>();
        public List<RemovalType> RemovalTypes { get; } = new List<RemovalType>();
        public Restaurant Restaurant { get; set; } = new Restaurant();
        public string ConfigsDirectory { get; set; }
        public Dictionary<string, Action<IViewManager>> PluginsMenu { get; } = new Dictionary<string, Action<IViewManager>>();

        /// <summary>Hands this host to plug-ins through <see cref="PluginContext"/>.</summary>
        public FrontHost Install()
        {
            PluginContext.Operations = this;
            PluginContext.Notifications = this;
            PluginContext.Integration = this;
            PluginContext.Log = this;
            return this;
        }

        /// <summary>A new delivery order, as if taken by an operator or a web site.</summary>
        public DeliveryOrder AddDeliveryOrder(DeliveryOrder order)
        {
            lock (Orders)
            {
                Orders.Add(order);
            }
            _changed.OnNext(order);
            return order;
        }

        public IObservable<IDeliveryOrder> DeliveryOrderChanged => _changed;

        public IReadOnlyList<IDeliveryOrder> GetDeliveryOrders()
        {
            lock (Orders)
            {
                return Orders.ToList();
            }
        }

        public IRestaurant GetHostRestaurant() => Restaurant;
        public IReadOnlyList<IUser> GetUsers() => Users;
        public IReadOnlyList<IRole> GetUserRoles(IUser user) => Users.First(u => u.Id == user.Id).Roles;
        public IReadOnlyList<IPaymentType> GetPaymentTypes() => PaymentTypes;
        public IReadOnlyList<IDeliveryCancelCause> GetDeliveryCancelCauses() => CancelCauses;
        public IReadOnlyList<IRemovalType> GetActiveRemovalTypes() => RemovalTypes;

        public ICredentials AuthenticateByPin(string pin) =>
            new Credentials { User = Users.FirstOrDefault(u => u.Pin == pin) ?? throw new UnauthorizedAccessException("Wrong PIN") };

        public void ChangeDeliveryConfirmTime(DateTime? confirmTime, IDeliveryOrder order, ICredentials credentials) =>
            Change(order, o => o.ConfirmTime = confirmTime);

        public void PrintOrderItems(ICredentials credentials, IDeliveryOrder order, IEnumerable<IOrderCookingItem> items) =>
            Change(order, o =>
            {
                foreach (var item in o.Items.OfType<CookingItem>().Where(i => items.Any(x => ReferenceEquals(x, i))))
                {
                    item.Status = OrderItemStatus.Printed;
                    item.PrintTime = DateTime.Now;
                }
            });

        public void PrepareDeliveryForSending(ICredentials credentials, IDeliveryOrder order, bool printBill) =>
            Change(order, o => o.DeliveryStatus = DeliveryStatus.Waiting);

        public void ChangeDeliveryCourier(bool force, IDeliveryOrder order, IUser courier, ICredentials credentials) =>
            Change(order, o => o.Courier = courier);

        public void SendDelivery(ICredentials credentials, IDeliveryOrder order) =>
            Change(order, o => o.DeliveryStatus = DeliveryStatus.OnWay);

        public void CancelNewDelivery(ICredentials credentials, IDeliveryOrder order, IDeliveryCancelCause cause, string comment) =>
            Change(order, o =>
            {
                o.DeliveryStatus = DeliveryStatus.Cancelled;
                o.CancelCause = cause;
                o.CancelComment = comment;
            });

        public void ChangeDeliveryProblem(ICredentials credentials, IDeliveryOrder order, bool hasProblem, string problem) =>
            Change(order, o =>
            {
                o.HasProblem = hasProblem;
                o.Problem = problem;
            });

        public IEditSession CreateEditSession() => new EditSession(this);

        public void SubmitChanges(ICredentials credentials, IEditSession editSession) =>
            ((EditSession)editSession).Changes.ForEach(change => change());

        public string GetConfigsDirectoryPath() => ConfigsDirectory;

        public IDisposable AddButtonToPluginsMenu(string caption, Action<IViewManager> callback)
        {
            PluginsMenu[caption] = callback;
            return Disposable.Create(() => PluginsMenu.Remove(caption));
        }

        public void Info(string message) => Console.WriteLine($"[iikoFront] INFO {message}");
        public void Warn(string message) => Console.WriteLine($"[iikoFront] WARN {message}");
        public void Error(string message, Exception exception) => Console.WriteLine($"[iikoFront] ERROR {message} {exception}");

        private void Change(IDeliveryOrder order, Action<DeliveryOrder> change)
        {
            DeliveryOrder stored;
            lock (Orders)
            {
                stored = Orders.FirstOrDefault(o => o.Id == order.Id) ?? throw new EntityNotFoundException($"Delivery order {order.Id} not found");
                change(stored);
                stored.Revision++;
            }
            _changed.OnNext(stored);
        }

        private class EditSession : IEditSession
        {
            private readonly FrontHost _host;

            public EditSession(FrontHost host) => _host = host;

            public List<Action> Changes { get; } = new List<Action>();

            public void SetDeliveryDelivered(IDeliveryOrder order) =>
                Changes.Add(() => _host.Change(order, o => o.DeliveryStatus = DeliveryStatus.Delivered));

            public void ChangeDeliveryActualDeliverTime(DateTime? actualDeliverTime, IDeliveryOrder order) =>
                Changes.Add(() => _host.Change(order, o => o.ActualDeliverTime = actualDeliverTime));

            public void DeletePrintedOrderItems(string comment, WriteoffOptions writeoffOptions, IDeliveryOrder order, IEnumerable<IOrderRootItem> items) =>
                Changes.Add(() => _host.Change(order, o =>
                {
                    foreach (var item in o.Items.OfType<CookingItem>().Where(i => i.PrintTime != null && items.Any(x => ReferenceEquals(x, i))))
                    {
                        item.Deleted = true;
                        item.DeletionComment = comment;
                        item.RemovalType = writeoffOptions.RemovalType;
                    }
                }));
        }
    }
}
