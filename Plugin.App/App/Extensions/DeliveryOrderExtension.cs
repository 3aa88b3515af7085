using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Client.MasterDelivery.Enums;
using Client.MasterDelivery.Models;
using Client.MasterDelivery.Models.Order;
using Plugin.Sdk.Extensions;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Serilog;
using Customer = Client.MasterDelivery.Models.Order.Customer;
using Product = Client.MasterDelivery.Models.Order.Product;

namespace Plugin.App.Extensions
{
	public static class DeliveryOrderExtension
	{
		/// <summary>
		/// Other kinds, and the CardTerminal value, are never produced here. Unmapped kinds fall
		/// back to other in GetDelivery.
		/// </summary>
		private static readonly Dictionary<PaymentTypeKind, PaymentMethod> PaymentMethods = new Dictionary<PaymentTypeKind, PaymentMethod>
		{
			{ PaymentTypeKind.Cash, PaymentMethod.cash },
			{ PaymentTypeKind.Card, PaymentMethod.terminal },
			{ PaymentTypeKind.Unknown, PaymentMethod.other }
		};

		/// <summary>
		/// Конвертация доставочного заказа в сущность для отправки в сервис MasterDelivery
		/// </summary>
		/// <param name="deliveryOrder">Заказ, выполняемый доставкой</param>
		/// <returns>Элемент типа RequestOrderEntity</returns>
		public static RequestOrderEntity ToMDOrder(this IDeliveryOrder deliveryOrder)
		{
			// A null Duration is passed as zero, so the order counts as urgent only once its
			// expected time has arrived or passed. Cost is sent empty.
			var requestEntity = new RequestOrderEntity
			{
				// Уникальный идентификатор заказа
				OrderId = deliveryOrder.Id,

				// Данные клиента
				Customer = new Customer
				{
					Name = deliveryOrder.Client?.Name ?? "john doe",
					Email = deliveryOrder.Email ?? string.Empty,
					Phone = deliveryOrder.Phone ?? string.Empty
				},
				// Комментарий пользователя к заказу
				Comment = deliveryOrder.Comment ?? string.Empty,

				// Количество персон добавленных в заказ
				PersonCount = deliveryOrder.EstimatedGuestsCount,
				// Признак срочности исполнения заказа
				IsForceStart = IsForceStart(deliveryOrder.ExpectedDeliverTime, deliveryOrder.Duration ?? TimeSpan.Zero),
				// Продукты в заказе
				Products = GetProducts(deliveryOrder),
				// Стоимость заказа
				Cost = new Client.MasterDelivery.Models.Order.Cost(),

				// Данные доставки заказа
				Delivery = GetDelivery(deliveryOrder)
			};

			Log.Information("К отправке принят заказ {OrderNumber}:{OrderId} (Revision: {Revision})", deliveryOrder.Number, deliveryOrder.Id, deliveryOrder.Revision);

			return requestEntity;
		}

		/// <summary>
		/// Опреляет мы успеем к назначенному времени доставить заказ, или это форсированный выход
		/// </summary>
		/// <param name="expectedDeliverTime">Ожидаемое время доставки</param>
		/// <param name="deliveryDuration">Продолжительность доставки</param>
		/// <returns>Если это форсированный вызов, возвращает True</returns>
		private static bool IsForceStart(DateTime expectedDeliverTime, TimeSpan? deliveryDuration)
		{
			// Both values are local times. ExpectedDeliverTime is converted to UTC only later, in
			// GetDelivery.
			var timeToExpectedDeliver = expectedDeliverTime - DateTime.Now;
			// True when the remaining time does not exceed the duration. For example, due in 40
			// minutes with a 45-minute duration gives true, while due in 60 minutes gives false.
			return !(timeToExpectedDeliver > deliveryDuration);
		}

		/// <summary>
		/// Получает продукты из заказа и отфильтровывает для отправки в МД
		/// </summary>
		/// <param name="order">Заказ</param>
		/// <returns>Коллекция продуктов</returns>
		private static ICollection<Product> GetProducts(this IDeliveryOrder order)
		{
			// Only product and compound items are sent. A compound item goes out under its primary
			// component's name and id.
			var orderItems = new List<Product>();

			foreach (var orderRootItem in order.Items)
			{
				if (orderRootItem is IOrderProductItem item)
				{
					orderItems.Add(new Product(item.Product.Name, item.Amount.ToInt(CultureInfo.CurrentCulture), item.Cost.ToLong(CultureInfo.CurrentCulture))
					{
						ExternalId = item.Product.Id.ToString()
					});
				}

				if (orderRootItem is IOrderCompoundItem cItem)
				{
					orderItems.Add(new Product(cItem.PrimaryComponent.Product.Name, cItem.Amount.ToInt(CultureInfo.CurrentCulture), cItem.Cost.ToLong(CultureInfo.CurrentCulture))
					{
						ExternalId = cItem.PrimaryComponent.Product.Id.ToString()
					});
				}
			}

			return orderItems;
		}

		/// <summary>
		/// Получение данных о доставке
		/// </summary>
		private static Delivery GetDelivery(this IDeliveryOrder order)
		{
			// With no address, all address fields stay null. ShortCode carries the iiko order
			// number as text.
			var delivery = new Delivery
			{
				Region = order.Address?.Region?.Name,
				Floor = order.Address?.Floor,
				Entrance = order.Address?.Entrance,
				FlatNumber = order.Address?.Flat,
				ExpectedTime = order.ExpectedDeliverTime.ToUniversalTime(),
				Comment = order.Comment ?? string.Empty,
				Street = order.Address?.Street.Name,
				Intercom = order.Address?.Doorphone,
				ConsumerData = string.Empty,
				HouseNumber = order.Address?.House,
				Attributes = new Attributes { ShortCode = order.Number.ToString() }
			};

			// Location is sent only when both coordinates are present.
			if (order.Latitude != null && order.Longitude != null)
			{
				delivery.Location = new Client.MasterDelivery.Models.Location { Latitude = (double)order.Latitude, Longitude = (double)order.Longitude };
			}

			var payment = order.Payments.FirstOrDefault();
			// Only the first payment decides the method. No payment or an unmapped kind gives
			// other.
			delivery.PaymentMethod = payment == null || !PaymentMethods.TryGetValue(payment.Type.Kind, out var pm) ? PaymentMethod.other : pm;
			return delivery;
		}

		/// <summary>
		/// Получение блюд из заказа
		/// </summary>
		public static List<IOrderCookingItem> GetOrderCookingItems(this IDeliveryOrder order)
		{
			var cookingItems = new List<IOrderCookingItem>();
			foreach (var orderRootItem in order.Items)
			{
				// Only root items still in the Added status are returned.
				if (orderRootItem is IOrderCookingItem cItem && orderRootItem.Status == OrderItemStatus.Added)
				{
					cookingItems.Add(cItem);
				}
			}

			return cookingItems;
		}
	}
}
