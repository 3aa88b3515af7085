// Stand-in for the iikoFront host program: the plain, settable data that the in-memory host keeps.
using System;
using System.Collections.Generic;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;

namespace Resto.Front.Api.Host
{
    public class DeliveryOrder : IDeliveryOrder
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public int Number { get; set; }
        public int Revision { get; set; }
        public DeliveryStatus DeliveryStatus { get; set; }
        public string OriginName { get; set; }
        public IClient Client { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public string Comment { get; set; }
        public string CancelComment { get; set; }
        public int EstimatedGuestsCount { get; set; }
        public DateTime ExpectedDeliverTime { get; set; }
        public TimeSpan? Duration { get; set; }
        public IAddress Address { get; set; }
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public List<IOrderRootItem> Items { get; set; } = new List<IOrderRootItem>();
        public List<IPaymentItem> Payments { get; set; } = new List<IPaymentItem>();

        public DateTime? ConfirmTime { get; set; }
        public DateTime? ActualDeliverTime { get; set; }
        public IUser Courier { get; set; }
        public IDeliveryCancelCause CancelCause { get; set; }
        public bool HasProblem { get; set; }
        public string Problem { get; set; }

        IReadOnlyList<IOrderRootItem> IDeliveryOrder.Items => Items;
        IReadOnlyList<IPaymentItem> IDeliveryOrder.Payments => Payments;
    }

    public class Address : IAddress
    {
        public INamed Region { get; set; }
        public INamed Street { get; set; }
        public string House { get; set; }
        public string Flat { get; set; }
        public string Entrance { get; set; }
        public string Floor { get; set; }
        public string Doorphone { get; set; }
    }

    /// <summary>Anything that has only a name: a client, region, street, role or cancel cause.</summary>
    public class Named : IClient, INamed, IRole, IDeliveryCancelCause
    {
        public Named(string name) => Name = name;

        public string Name { get; set; }
    }

    public abstract class CookingItem : IOrderCookingItem
    {
        public OrderItemStatus Status { get; set; }
        public DateTime? PrintTime { get; set; }
        public bool Deleted { get; set; }
        public string DeletionComment { get; set; }
        public IRemovalType RemovalType { get; set; }
        public decimal Amount { get; set; }
        public decimal Cost { get; set; }
    }

    public class ProductItem : CookingItem, IOrderProductItem
    {
        public IProduct Product { get; set; }
    }

    public class CompoundItem : CookingItem, IOrderCompoundItem
    {
        public IOrderCompoundItemComponent PrimaryComponent { get; set; }
    }

    public class CompoundItemComponent : IOrderCompoundItemComponent
    {
        public IProduct Product { get; set; }
    }

    public class Product : IProduct
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public string Name { get; set; }
    }

    public class PaymentType : IPaymentType
    {
        public string Name { get; set; }
        public PaymentTypeKind Kind { get; set; }
    }

    public class PaymentItem : IPaymentItem
    {
        public IPaymentType Type { get; set; }
        public PaymentStatus Status { get; set; }
    }

    public class User : IUser
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public string Name { get; set; }
        public UserType Type { get; set; }
        public string Pin { get; set; }
        public List<IRole> Roles { get; set; } = new List<IRole>();
    }

    public class Credentials : ICredentials
    {
        public IUser User { get; set; }
    }

    public class RemovalType : IRemovalType
    {
        public string Name { get; set; }
        public WriteoffType WriteoffType { get; set; }
    }

    public class Restaurant : IRestaurant
    {
        public string Name { get; set; }
        public Guid DepartmentId { get; set; }
    }
}
