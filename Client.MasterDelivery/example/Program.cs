/*
 * Runs the Master Delivery client end to end from the command line. Server and token go into the
 * config, and a place id from the arguments leads to a test order. That order is then read back,
 * moved to CourierAssigned, asked for its courier and cancelled, with each result printed.
 * Everything runs through one IMasterDeliveryClient resolved from an Autofac container. The calls
 * run in sequence on the same order id, so each step sees the state left by the one before it.
 */
using System;
using System.Collections.Generic;
using Autofac;
using Client.MasterDelivery;
using Client.MasterDelivery.Enums;
using Client.MasterDelivery.Interfaces;
using Client.MasterDelivery.Models;
using Client.MasterDelivery.Models.Order;
using LazyCache;
using Serilog;
using Serilog.Events;

namespace Example
{
    /// <summary>
    /// Пример работы с клиентом Master Delivery: точка, заказ, его статусы, курьер, отмена
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.WriteLine("Usage: Example.exe <server, e.g. http://127.0.0.1:5080/> <token> <merchant place id>");
                // Environment.Exit ends the process here, so the args[0..2] lookups below never
                // run with fewer than three arguments.
                Environment.Exit(1);
            }

            var builder = new ContainerBuilder();
            builder.RegisterInstance(new MasterDeliveryConfig { Server = args[0], Token = args[1] });
            // The lambda registration with SingleInstance gives every component that needs
            // IAppCache the same cache object.
            builder.Register(_ => new CachingService()).As<IAppCache>().SingleInstance();
            // Only Warning and higher events from the client reach the console, so normal runs
            // print just the example's own lines.
            builder.RegisterInstance<ILogger>(new LoggerConfiguration().MinimumLevel.Is(LogEventLevel.Warning).WriteTo.Console().CreateLogger());
            // The other registrations provide only the config, the cache and the logger, so the
            // IMasterDeliveryClient resolved below can come only from this module.
            builder.RegisterModule<MasterDeliveryClientModule>();

            // Disposing the container at the end of the block also disposes the disposable
            // singletons it created.
            using (var container = builder.Build())
            {
                var client = container.Resolve<IMasterDeliveryClient>();

                var placeId = client.GetPlaceId(args[2]);
                Console.WriteLine($"Place id for {args[2]}: {placeId}");
                if (placeId == null)
                {
                    // Exit code 2 separates an unknown place from wrong usage, which exits with 1.
                    Environment.Exit(2);
                }

                // Calling .Value on a null Guid? throws InvalidOperationException, so a failed
                // CreateOrder stops the example here instead of carrying on with an empty id.
                var orderId = client.CreateOrder(new RequestOrderEntity
                {
                    PlaceId = placeId.Value,
                    OrderId = Guid.NewGuid(),
                    PersonCount = 2,
                    Cost = new Cost { CostValue = 120000 },
                    Customer = new Customer { Name = "Анна", Phone = "79990001122" },
                    Products = new List<Product> { new Product("Пицца Маргарита", 2, 60000) },
                    Delivery = new Delivery
                    {
                        ExpectedTime = DateTime.UtcNow.AddHours(1),
                        PaymentMethod = PaymentMethod.cash,
                        Street = "Тверская",
                        HouseNumber = "7"
                    }
                }).Value;
                Console.WriteLine($"Created order: {orderId}");
                Console.WriteLine($"Status: {client.CheckOrderStatus(orderId)}");

                var order = client.GetOrder(orderId);
                Console.WriteLine($"Order: customer {order.Customer.Name}, {order.Products.Count} product(s), payment {order.Delivery.PaymentMethod}, created {order.CreatedAt:u}");

                // C# evaluates interpolation holes left to right, so UpdateOrder runs before the
                // status is read again and the printed status reflects the change.
                Console.WriteLine($"Moved to CourierAssigned: {client.UpdateOrder(orderId, new UpdateOrderEntity { Status = StatusOrder.CourierAssigned })}, status now {client.CheckOrderStatus(orderId)}");

                // The courier is asked for only after the order has been moved to CourierAssigned.
                var courier = client.GetCourier(orderId);
                Console.WriteLine($"Courier: {courier.CourierName}, tel. {courier.PhoneNumber} ({courier.CourierId})");

                // Left-to-right evaluation again makes the status read happen after the cancel
                // request.
                Console.WriteLine($"Cancelled: {client.CancelOrder(orderId, CancelCode.DeliveryAgencyCanceled, "Гость передумал")}, status now {client.CheckOrderStatus(orderId)}");
            }
        }
    }
}
