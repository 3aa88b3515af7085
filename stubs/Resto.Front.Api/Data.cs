// Stand-in for iikoFront's plug-in API (Resto.Front.Api): the data that the plug-in reads, written from its callers.
using System;
using System.Collections.Generic;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Payments;

namespace Resto.Front.Api.Data.Orders
{
    public enum DeliveryStatus
    {
        New,
        Waiting,
        OnWay,
        Delivered,
        Cancelled
    }

    public enum OrderItemStatus
    {
        /// <summary>Added, not yet sent to the kitchen.</summary>
        Added,

        /// <summary>Sent to the kitchen.</summary>
        Printed
    }

    public interface IDeliveryOrder
    {
        Guid Id { get; }
        int Number { get; }
        int Revision { get; }
        DeliveryStatus DeliveryStatus { get; }
        string OriginName { get; }
        IClient Client { get; }
        string Phone { get; }
        string Email { get; }
        string Comment { get; }
        string CancelComment { get; }
        int EstimatedGuestsCount { get; }
        DateTime ExpectedDeliverTime { get; }
        TimeSpan? Duration { get; }
        IAddress Address { get; }
        double? Latitude { get; }
        double? Longitude { get; }
        IReadOnlyList<IOrderRootItem> Items { get; }
        IReadOnlyList<IPaymentItem> Payments { get; }
    }

    public interface IClient
    {
        string Name { get; }
    }

    public interface IAddress
    {
        INamed Region { get; }
        INamed Street { get; }
        string House { get; }
        string Flat { get; }
        string Entrance { get; }
        string Floor { get; }
        string Doorphone { get; }
    }

    public interface INamed
    {
        string Name { get; }
    }

    public interface IOrderRootItem
    {
        OrderItemStatus Status { get; }
        DateTime? PrintTime { get; }
        bool Deleted { get; }
    }

    public interface IOrderCookingItem : IOrderRootItem
    {
        decimal Amount { get; }
        decimal Cost { get; }
    }

    public interface IOrderProductItem : IOrderCookingItem
    {
        IProduct Product { get; }
    }

    public interface IOrderCompoundItem : IOrderCookingItem
    {
        IOrderCompoundItemComponent PrimaryComponent { get; }
    }

    public interface IOrderCompoundItemComponent
    {
        IProduct Product { get; }
    }

    public interface IProduct
    {
        Guid Id { get; }
        string Name { get; }
    }

    public sealed class WriteoffOptions
    {
        private WriteoffOptions(IRemovalType removalType) => RemovalType = removalType;

        public IRemovalType RemovalType { get; }

        public static WriteoffOptions WithoutWriteoff(IRemovalType removalType) => new WriteoffOptions(removalType);
    }
}

namespace Resto.Front.Api.Data.Payments
{
    public enum PaymentTypeKind
    {
        Unknown,
        Cash,
        Card
    }

    public enum PaymentStatus
    {
        New,
        Processed
    }

    public interface IPaymentType
    {
        string Name { get; }
        PaymentTypeKind Kind { get; }
    }

    public interface IPaymentItem
    {
        IPaymentType Type { get; }
        PaymentStatus Status { get; }
    }
}

namespace Resto.Front.Api.Data.Security
{
    public enum UserType
    {
        User,
        System
    }

    public interface IUser
    {
        Guid Id { get; }
        string Name { get; }
        UserType Type { get; }
    }

    public interface IRole
    {
        string Name { get; }
    }

    /// <summary>Who performs an operation (got by PIN).</summary>
    public interface ICredentials
    {
        IUser User { get; }
    }
}

namespace Resto.Front.Api.Data.Brd
{
    public enum WriteoffType
    {
        WithoutWriteoff,
        Writeoff
    }

    public interface IDeliveryCancelCause
    {
        string Name { get; }
    }

    public interface IRemovalType
    {
        string Name { get; }
        WriteoffType WriteoffType { get; }
    }
}

namespace Resto.Front.Api.Data.Common
{
    public interface IRestaurant
    {
        string Name { get; }
        Guid DepartmentId { get; }
    }
}
