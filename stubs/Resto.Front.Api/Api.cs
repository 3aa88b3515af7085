// Stand-in for iikoFront's plug-in API (Resto.Front.Api): only the members that the plug-in calls,
// written from its callers. iikoFront is the host program and is not rebuilt; Host/ holds a plain in-memory host.
// It makes no licence check and passes none.
using System;
using System.Collections.Generic;
using System.Linq;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Editors;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
    /// <summary>Plug-in that iikoFront creates and disposes.</summary>
    public interface IFrontPlugin : IDisposable
    {
    }

    /// <summary>What iikoFront hands its plug-ins; set by the host.</summary>
    public static class PluginContext
    {
        public static IOperationService Operations { get; set; }
        public static INotificationService Notifications { get; set; }
        public static IPluginIntegrationService Integration { get; set; }
        public static ILog Log { get; set; }
    }

    public interface ILog
    {
        void Info(string message);
        void Warn(string message);
        void Error(string message, Exception exception);
    }

    public interface IOperationService
    {
        IReadOnlyList<IDeliveryOrder> GetDeliveryOrders();
        IRestaurant GetHostRestaurant();
        IReadOnlyList<IUser> GetUsers();
        IReadOnlyList<IRole> GetUserRoles(IUser user);
        IReadOnlyList<IPaymentType> GetPaymentTypes();
        IReadOnlyList<IDeliveryCancelCause> GetDeliveryCancelCauses();
        IReadOnlyList<IRemovalType> GetActiveRemovalTypes();
        ICredentials AuthenticateByPin(string pin);

        void ChangeDeliveryConfirmTime(DateTime? confirmTime, IDeliveryOrder order, ICredentials credentials);
        void PrintOrderItems(ICredentials credentials, IDeliveryOrder order, IEnumerable<IOrderCookingItem> items);
        void PrepareDeliveryForSending(ICredentials credentials, IDeliveryOrder order, bool printBill);
        void ChangeDeliveryCourier(bool force, IDeliveryOrder order, IUser courier, ICredentials credentials);
        void SendDelivery(ICredentials credentials, IDeliveryOrder order);
        void CancelNewDelivery(ICredentials credentials, IDeliveryOrder order, IDeliveryCancelCause cause, string comment);
        void ChangeDeliveryProblem(ICredentials credentials, IDeliveryOrder order, bool hasProblem, string problem);

        IEditSession CreateEditSession();
        void SubmitChanges(ICredentials credentials, IEditSession editSession);
    }

    public interface INotificationService
    {
        /// <summary>A delivery order was created or changed.</summary>
        IObservable<IDeliveryOrder> DeliveryOrderChanged { get; }
    }

    public interface IPluginIntegrationService
    {
        /// <summary>Folder where the plug-in keeps its settings.</summary>
        string GetConfigsDirectoryPath();

        /// <summary>Adds a button to iikoFront's plug-ins menu; disposing removes it.</summary>
        IDisposable AddButtonToPluginsMenu(string caption, Action<IViewManager> callback);
    }
}

namespace Resto.Front.Api.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginLicenseModuleIdAttribute : Attribute
    {
        public PluginLicenseModuleIdAttribute(int moduleId) => ModuleId = moduleId;

        public int ModuleId { get; }
    }
}

namespace Resto.Front.Api.Exceptions
{
    public class EntityNotFoundException : Exception
    {
        public EntityNotFoundException(string message) : base(message)
        {
        }
    }
}

namespace Resto.Front.Api.Extensions
{
    public static class OperationServiceExtensions
    {
        /// <exception cref="EntityNotFoundException">No delivery order has that id.</exception>
        public static IDeliveryOrder GetDeliveryOrderById(this IOperationService operations, Guid orderId) =>
            operations.GetDeliveryOrders().FirstOrDefault(order => order.Id == orderId)
            ?? throw new EntityNotFoundException($"Delivery order {orderId} not found");
    }
}

namespace Resto.Front.Api.Editors
{
    /// <summary>Changes collected and applied together by <see cref="IOperationService.SubmitChanges"/>.</summary>
    public interface IEditSession
    {
        void SetDeliveryDelivered(IDeliveryOrder order);
        void ChangeDeliveryActualDeliverTime(DateTime? actualDeliverTime, IDeliveryOrder order);
        void DeletePrintedOrderItems(string comment, WriteoffOptions writeoffOptions, IDeliveryOrder order, IEnumerable<IOrderRootItem> items);
    }
}

namespace Resto.Front.Api.UI
{
    /// <summary>iikoFront's screen manager handed to a plug-in's window.</summary>
    public interface IViewManager
    {
    }
}
