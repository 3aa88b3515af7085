/*
 * Calls the delivery service's public v1 endpoints for orders, tracking and merchant places, and
 * blocks on each async Execute with GetAwaiter().GetResult(). The constructor builds one
 * HttpClient from the configuration, and every method shares it. The place list is kept in the
 * injected cache for two hours, so repeated GetPlaceId lookups reuse it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Client.MasterDelivery.Enums;
using Client.MasterDelivery.Interfaces;
using Client.MasterDelivery.Models;
using Client.MasterDelivery.Models.Courier;
using Client.MasterDelivery.Models.Order;
using LazyCache;
using Serilog;
using static Client.MasterDelivery.Extensions.HttpClientExtension;

namespace Client.MasterDelivery.Services
{
    /// <summary>
    /// UpdateOrder sends a PATCH and returns true whenever any result comes back, including the
    /// true that a 204 gives. CreateOrder returns the new order's Id, and GetOrder and
    /// CheckOrderStatus read the same order endpoint. A non-2xx reply reaches callers as an
    /// HttpRequestException, and other failures give null or false.
    /// </summary>
    public class MasterDeliveryClient : IMasterDeliveryClient
    {
        private const string BASE_URI = "public/v1";

        private readonly HttpClient _client;
        private readonly ILogger _logger;
        private readonly IAppCache _cache;

        public MasterDeliveryClient(ILogger logger, IAppCache cache, MasterDeliveryConfig configuration)
        {
            _logger = logger;
            _cache = cache;

            // GetClient returns null for a bad server address, and the null-conditional calls
            // below then return null.
            _client = configuration.GetClient(TimeSpan.FromSeconds(60), _logger);
        }

        /// <summary>
        /// Перейти на статус <see cref="StatusOrder"/>
        /// </summary>
        /// <param name="orderId"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public bool UpdateOrder(Guid orderId, UpdateOrderEntity order) =>
            _client?.Execute<dynamic>($"{BASE_URI}/orders/{orderId}", new HttpMethod("PATCH"), order, _logger).GetAwaiter().GetResult() != null;

        /// <summary>
        /// Отменить заказ
        /// </summary>
        /// <param name="orderId"></param>
        /// <param name="cancelCode"></param>
        /// <param name="cancelReason"></param>
        /// <returns></returns>
        public bool CancelOrder(Guid orderId, CancelCode cancelCode, string cancelReason) =>
            _client.Execute<bool>($"{BASE_URI}/orders/{orderId}", HttpMethod.Delete, new CancelOrderEntity { CancelCode = cancelCode, CancelReason = cancelReason }, _logger).GetAwaiter().GetResult();

        /// <summary>
        /// Создать заказ
        /// </summary>
        /// <param name="order">Экземпляр заказа</param>
        /// <returns>Id заказа</returns>
        public Guid? CreateOrder(RequestOrderEntity order) =>
            _client?.Execute<ResponseOrderEntity>($"{BASE_URI}/orders", HttpMethod.Post, order, _logger).GetAwaiter().GetResult()?.Id;

        /// <summary>
        /// Получить заказ
        /// </summary>
        /// <param name="orderId"></param>
        /// <returns></returns>
        public ResponseOrderEntity GetOrder(Guid orderId) =>
            _client?.Execute<ResponseOrderEntity>($"{BASE_URI}/orders/{orderId}", HttpMethod.Get, logger: _logger).GetAwaiter().GetResult();

        /// <summary>
        /// Проверка статуса заказа
        /// </summary>
        /// <param name="orderId">Id заказа</param>
        /// <returns>Статус заказа</returns>
        public StatusOrder? CheckOrderStatus(Guid orderId) =>
            _client?.Execute<ResponseOrderEntity>($"{BASE_URI}/orders/{orderId}", HttpMethod.Get, logger: _logger).GetAwaiter().GetResult()?.Status;

        /// <summary>
        /// Информация о доставке
        /// </summary>
        /// <param name="orderId">Id заказа</param>
        /// <returns><see cref="Courier"/></returns>
        public Courier GetCourier(Guid orderId) =>
            _client?.Execute<Courier>($"{BASE_URI}/orders/{orderId}/tracking", HttpMethod.Get, logger: _logger).GetAwaiter().GetResult();

        /// <summary>
        /// Получить список точек
        /// </summary>
        /// <returns></returns>
        public List<Places> GetPlaces()
        {
            try
            {
                // The factory throws when no list comes back, so a failed fetch ends in the catch
                // below instead of returning a null list. The cached entry expires two hours after
                // it is added.
                return _cache.GetOrAdd("Places", () => _client?.Execute<List<Places>>($"{BASE_URI}/merchant/places", HttpMethod.Get, logger: _logger).GetAwaiter().GetResult()
                    ?? throw new ArgumentException("Не удалось получить список точек продаж, проверьте интернет соединение или настройки для подключения к серверу"), new LazyCacheEntryOptions { AbsoluteExpiration = DateTimeOffset.Now.AddHours(2) });
            }
            catch (Exception e)
            {
                _logger?.Error(e, e.Message);
                // Any failure, including an HttpRequestException from a non-2xx reply, is logged
                // and gives null.
                return null;
            }
        }

        /// <summary>
        /// Получить Id точки
        /// </summary>
        /// <param name="departmentId"></param>
        /// <returns></returns>
        public Guid? GetPlaceId(string departmentId)
        {
            var places = GetPlaces();

            _logger.Information("Поиск точки продаж MerchantPlaceId={DepartmentId}", departmentId);

            // The match is exact and case-sensitive. Null comes back when the place list is
            // unavailable or no place has that merchant place id.
            return places?.FirstOrDefault(q => q.MerchantPlaceId.Equals(departmentId))?.Id;
        }
    }
}
