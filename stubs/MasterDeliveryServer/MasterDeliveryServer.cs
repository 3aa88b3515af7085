// Stand-in for the Master Delivery service's API (public/v1/...), which cannot be had here.
// Keeps places, couriers and orders in memory and answers in the client library's own JSON shapes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using Client.MasterDelivery.Enums;
using Client.MasterDelivery.Models;
using Client.MasterDelivery.Models.Courier;
using Client.MasterDelivery.Models.Order;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MasterDeliveryServer
{
    public class MasterDeliveryServer : IDisposable
    {
        private const string BASE_PATH = "/public/v1/";

        private readonly HttpListener _listener = new HttpListener();
        private readonly string _token;
        private readonly List<Places> _places;
        private readonly List<Courier> _couriers;
        private readonly Dictionary<Guid, ResponseOrderEntity> _orders = new Dictionary<Guid, ResponseOrderEntity>();
        private readonly Dictionary<Guid, Courier> _assigned = new Dictionary<Guid, Courier>();
        private int _nextCourier;

        /// <param name="port">Порт на 127.0.0.1</param>
        /// <param name="token">Токен, с которым принимаются запросы</param>
        /// <param name="placesFile">JSON-файл с точками (places) и курьерами (couriers)</param>
        public MasterDeliveryServer(int port, string token, string placesFile)
        {
            _token = token;
            var data = JObject.Parse(File.ReadAllText(placesFile));
            _places = data["places"]?.ToObject<List<Places>>() ?? new List<Places>();
            _couriers = data["couriers"]?.ToObject<List<Courier>>() ?? new List<Courier>();
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        }

        public void Start()
        {
            _listener.Start();
            new Thread(() =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = _listener.GetContext();
                    }
                    catch (Exception)
                    {
                        break;
                    }

                    try
                    {
                        lock (_orders)
                        {
                            Handle(context);
                        }
                    }
                    catch (Exception e)
                    {
                        Answer(context, 400, new { detail = e.Message });
                    }
                }
            }) { IsBackground = true }.Start();
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }

            Console.WriteLine($"{request.HttpMethod} {request.Url.AbsolutePath} {body}");

            if (request.Headers["Authorization"] != $"Bearer {_token}")
            {
                Answer(context, 401, new { detail = "Not authenticated" });
                return;
            }

            var path = request.Url.AbsolutePath.StartsWith(BASE_PATH) ? request.Url.AbsolutePath.Substring(BASE_PATH.Length).Trim('/') : string.Empty;
            var segments = path.Split('/');
            var method = request.HttpMethod;

            if (method == "GET" && path == "merchant/places")
            {
                Answer(context, 200, _places);
            }
            else if (method == "POST" && path == "orders")
            {
                CreateOrder(context, body);
            }
            else if (segments.Length >= 2 && segments[0] == "orders" && Guid.TryParse(segments[1], out var id) && _orders.TryGetValue(id, out var order))
            {
                if (method == "GET" && segments.Length == 2)
                {
                    Answer(context, 200, order);
                }
                else if (method == "GET" && segments.Length == 3 && segments[2] == "tracking")
                {
                    _assigned.TryGetValue(id, out var courier);
                    courier = courier ?? new Courier();
                    courier.OrderId = id;
                    courier.OrderStatus = order.Status.ToString();
                    Answer(context, 200, courier);
                }
                else if (method == "PATCH" && segments.Length == 2)
                {
                    UpdateOrder(order, JObject.Parse(body));
                    Answer(context, 200, order);
                }
                else if (method == "DELETE" && segments.Length == 2)
                {
                    var cancel = JsonConvert.DeserializeObject<CancelOrderEntity>(body);
                    order.Status = StatusOrder.Canceled;
                    order.CancelCode = cancel.CancelCode;
                    order.CancelReason = cancel.CancelReason;
                    order.UpdatedAt = DateTime.UtcNow;
                    Answer(context, 204, null);
                }
                else
                {
                    Answer(context, 405, new { detail = "Method Not Allowed" });
                }
            }
            else
            {
                Answer(context, 404, new { detail = "Not Found" });
            }
        }

        private void CreateOrder(HttpListenerContext context, string body)
        {
            var json = JObject.Parse(body);
            var missing = typeof(RequestOrderEntity).GetProperties()
                .Where(p => p.GetCustomAttribute<JsonRequiredAttribute>() != null)
                .Select(p => p.GetCustomAttribute<JsonPropertyAttribute>().PropertyName)
                .Where(name => json[name] == null || json[name].Type == JTokenType.Null)
                .Select(name => new Error { loc = new List<string> { "body", name }, msg = "field required", type = "value_error.missing" })
                .ToList();

            if (missing.Any())
            {
                Answer(context, 400, new ErrorResponse { Errors = missing.Cast<object>().ToList() });
                return;
            }

            var request = json.ToObject<RequestOrderEntity>();
            var place = _places.FirstOrDefault(p => p.Id == request.PlaceId);
            var order = new ResponseOrderEntity
            {
                Id = Guid.NewGuid(),
                OrderId = request.OrderId,
                PlaceId = request.PlaceId,
                Merchant = place == null ? null : new Merchant { Id = place.MerchantId, Name = place.Name },
                Status = StatusOrder.Posted,
                Cost = request.Cost,
                Customer = request.Customer,
                PersonCount = request.PersonCount,
                Comment = request.Comment,
                IsForceStart = request.IsForceStart,
                Delivery = request.Delivery,
                Products = request.Products,
                AdditionalServices = request.AdditionalServices,
                CreatedAt = DateTime.UtcNow,
                UpdatedAt = DateTime.UtcNow
            };
            _orders[order.Id] = order;
            Answer(context, 200, order);
        }

        /// <summary>
        /// Применяет заданные поля <see cref="UpdateOrderEntity"/>: null и нулевые числа считаются не заданными
        /// </summary>
        private void UpdateOrder(ResponseOrderEntity order, JObject fields)
        {
            var update = fields.ToObject<UpdateOrderEntity>();

            foreach (var field in fields.Properties().Where(f => f.Value.Type != JTokenType.Null && !(f.Value.Type == JTokenType.Integer && (long)f.Value == 0)))
            {
                switch (field.Name)
                {
                    case "status":
                        if (update.Status == StatusOrder.CourierAssigned && _couriers.Any())
                        {
                            var courier = _couriers[_nextCourier++ % _couriers.Count];
                            _assigned[order.Id] = JObject.FromObject(courier).ToObject<Courier>();
                        }
                        order.Status = update.Status.Value;
                        break;
                    case "payment_status": order.PaymentStatus = update.PaymentStatus.Value; break;
                    case "cost": order.Cost.CostValue = update.Cost; break;
                    case "additional_cost": order.Cost.AdditionalCost = update.AdditionalCost; break;
                    case "change_cost": order.Cost.ChangeCost = update.ChangeCost; break;
                    case "customer_name": order.Customer.Name = update.CustomerName; break;
                    case "customer_phone": order.Customer.Phone = update.CustomerPhone; break;
                    case "customer_email": order.Customer.Email = update.CustomerEmail; break;
                    case "person_count": order.PersonCount = update.PersonCount; break;
                    case "comment": order.Comment = update.Comment; break;
                    case "cancel_code": order.CancelCode = update.CancelCode.Value; break;
                    case "cancel_reason": order.CancelReason = update.CancelReason; break;
                }
            }

            order.UpdatedAt = DateTime.UtcNow;
        }

        private static void Answer(HttpListenerContext context, int status, object value)
        {
            context.Response.StatusCode = status;
            if (value != null)
            {
                var data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(data, 0, data.Length);
            }
            context.Response.Close();
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
