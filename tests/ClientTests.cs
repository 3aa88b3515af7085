/*
 * Tests MasterDeliveryClient over real HTTP against a MasterDeliveryServer started on a free
 * loopback port for each test instance. Each test builds its clients through Client and its orders
 * through NewOrder. Results are read back from the same server, so the server's stored state
 * carries an order from one call to the next. Dispose stops the server after the test.
 * PluginEnvironment reuses StartServer and the constants to set up its own server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using Client.MasterDelivery.Enums;
using Client.MasterDelivery.Models;
using Client.MasterDelivery.Models.Order;
using Client.MasterDelivery.Services;
using LazyCache;
using Serilog;
using Xunit;

namespace Program.Tests
{
    public class ClientTests : IDisposable
    {
        /// <summary>
        /// The token the server is started with; a client built with any other value is expected to
        /// be refused, as the RefusedToken test checks.
        /// </summary>
        public const string Token = "test-token";
        /// <summary>
        /// PluginEnvironment also uses this as its department id, so the plug-in's place lookup
        /// reaches this same entry.
        /// </summary>
        public const string MerchantPlaceId = "11111111-2222-3333-4444-555555555555";
        /// <summary>
        /// The place the server, loaded from places.json in the output directory, is expected to
        /// return for MerchantPlaceId; NewOrder posts its orders to it.
        /// </summary>
        private static readonly Guid PlaceId = Guid.Parse("6f1c2b3a-1d2e-4f50-8a9b-0c1d2e3f4a5b");

        private readonly MasterDeliveryServer.MasterDeliveryServer _server;
        private readonly string _address;

        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own server and port,
        /// and no order leaks into another test.
        /// </summary>
        public ClientTests()
        {
            (_server, _address) = StartServer();
        }

        /// <summary>Заглушка Master Delivery на свободном порту 127.0.0.1</summary>
        public static (MasterDeliveryServer.MasterDeliveryServer, string) StartServer()
        {
            // Port 0 lets the OS pick a free port; the listener is stopped right after, only to
            // free that port number so the server can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var server = new MasterDeliveryServer.MasterDeliveryServer(port, Token, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "places.json"));
            server.Start();
            return (server, $"http://127.0.0.1:{port}/");
        }

        /// <summary>
        /// A new logger, cache and config on every call, so a test that calls Client() twice uses
        /// two independent clients against the same server.
        /// </summary>
        private MasterDeliveryClient Client(string token = Token) =>
            new MasterDeliveryClient(new LoggerConfiguration().CreateLogger(), new CachingService(), new MasterDeliveryConfig { Server = _address, Token = token });

        /// <summary>
        /// OrderId is new on each call, so orders never collide on the server; Cost 90000 is the
        /// figure later expected back as the single product's TotalPrice.
        /// </summary>
        private static RequestOrderEntity NewOrder() => new RequestOrderEntity
        {
            PlaceId = PlaceId,
            OrderId = Guid.NewGuid(),
            PersonCount = 3,
            Cost = new Cost { CostValue = 90000 },
            Customer = new Customer { Name = "Анна", Phone = "79990001122" },
            Products = new List<Product> { new Product("Борщ", 3, 30000) },
            Delivery = new Delivery { ExpectedTime = DateTime.UtcNow, PaymentMethod = PaymentMethod.CardTerminal, Street = "Тверская" }
        };

        [Fact]
        public void GetPlaceId_FindsThePlaceOfAMerchantPlace_AndNoneForAnUnknownOne()
        {
            Assert.Equal(PlaceId, Client().GetPlaceId(MerchantPlaceId));
            Assert.Null(Client().GetPlaceId("unknown"));
        }

        [Fact]
        public void CreateOrder_StoresTheOrder_ThatGetOrderReadsBackPosted()
        {
            var request = NewOrder();
            // Value unwraps the id returned by CreateOrder; the order is then read through a
            // second client, so it must be held by the server, not by the client.
            var id = Client().CreateOrder(request).Value;

            var order = Client().GetOrder(id);
            Assert.Equal(request.OrderId, order.OrderId);
            Assert.Equal(StatusOrder.Posted, order.Status);
            Assert.Equal("Анна", order.Customer.Name);
            Assert.Equal(PaymentMethod.CardTerminal, order.Delivery.PaymentMethod);
            Assert.Equal(90000, Assert.Single(order.Products).TotalPrice);
        }

        [Fact]
        public void UpdateOrder_ToCourierAssigned_ChangesTheStatus_AndGetCourierNamesTheCourier()
        {
            var client = Client();
            var id = client.CreateOrder(NewOrder()).Value;

            // After the status change, the server is expected to attach a courier to the order,
            // which GetCourier then reads.
            Assert.True(client.UpdateOrder(id, new UpdateOrderEntity { Status = StatusOrder.CourierAssigned }));

            Assert.Equal(StatusOrder.CourierAssigned, client.CheckOrderStatus(id));
            var courier = client.GetCourier(id);
            Assert.Equal(id, courier.OrderId);
            Assert.Equal("Иван Петров", courier.CourierName);
            Assert.Equal("А001АА77", courier.Vehicle.LicensePlate);
        }

        [Fact]
        public void CancelOrder_AnsweredWithNoContent_IsTrue_AndTheOrderIsCanceled()
        {
            var client = Client();
            var id = client.CreateOrder(NewOrder()).Value;

            Assert.True(client.CancelOrder(id, CancelCode.DeliveryAgencyCanceled, "Гость передумал"));

            var order = client.GetOrder(id);
            Assert.Equal(StatusOrder.Canceled, order.Status);
            Assert.Equal(CancelCode.DeliveryAgencyCanceled, order.CancelCode);
            Assert.Equal("Гость передумал", order.CancelReason);
        }

        [Fact]
        public void RefusedToken_BadRequest_AndUnknownOrder_SurfaceAsHttpRequestException()
        {
            Assert.Throws<HttpRequestException>(() => Client("wrong").CreateOrder(NewOrder()));

            var withoutCustomer = NewOrder();
            withoutCustomer.Customer = null;
            // With Customer set to null, the exception message is expected to name the missing
            // customer field.
            var error = Assert.Throws<HttpRequestException>(() => Client().CreateOrder(withoutCustomer));
            Assert.Contains("customer", error.Message);

            // A random Guid is unknown to the server, so reading it is expected to throw as well.
            Assert.Throws<HttpRequestException>(() => Client().GetOrder(Guid.NewGuid()));
        }

        public void Dispose() => _server.Dispose();
    }
}
