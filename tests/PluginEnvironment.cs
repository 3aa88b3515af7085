/*
 * Runs the plug-in end to end for the integration tests. One lazily built instance starts a
 * MasterDeliveryServer and builds a FrontHost with users, payment types, cancel causes and removal
 * types. It saves the plug-in's settings into that host, then builds and runs the Autofac
 * container the plug-in uses. Tests add orders through Host, move them on the server through
 * MasterDelivery, and read how the plug-in tracks them through Followed, which scans every status
 * list of the stack. The plug-in acts on a timer, so SendToMasterDelivery and Eventually poll once
 * a second instead of asserting at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using Autofac;
using Autofac.Builder;
using Client.MasterDelivery.Enums;
using Client.MasterDelivery.Interfaces;
using Client.MasterDelivery.Models;
using LazyCache;
using LazyCache.Providers;
using Microsoft.Extensions.Caching.Memory;
using Plugin;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using Plugin.App.Services;
using Plugin.Sdk.Extensions.Builder;
using Plugin.Sdk.Extensions.Container;
using Plugin.Sdk.Services;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Host;
using PaymentType = Resto.Front.Api.Host.PaymentType;
using Serilog;

namespace Program.Tests
{
    /// <summary>
    /// The plug-in as iikoFront runs it: the in-memory iikoFront host, the Master Delivery stand-in and the container
    /// that EntryPoint builds (all of it but the WPF line). Shared by the tests, which follow their own orders.
    /// </summary>
    public sealed class PluginEnvironment
    {
        /// <summary>
        /// The only delivery source in the starting settings; SettingsTests shows that an order
        /// from another origin is tracked but not sent until its origin is added.
        /// </summary>
        public const string Site = "Сайт";
        /// <summary>
        /// This name is both a card-kind payment type in NewHost and the one entry in the settings'
        /// PaymentTypes.
        /// </summary>
        public const string CardPayment = "Карта курьеру";
        /// <summary>
        /// Guid.Parse followed by ToString gives back the same lowercase text, so
        /// GetPlaceId(DepartmentId.ToString()) asks the server about MerchantPlaceId.
        /// </summary>
        public static readonly Guid DepartmentId = Guid.Parse(ClientTests.MerchantPlaceId);

        /// <summary>
        /// Lazy&lt;T&gt; by default builds its value once, even when test classes running in
        /// parallel ask for it at the same moment, so all of them share one host, server and
        /// plug-in.
        /// </summary>
        private static readonly Lazy<PluginEnvironment> Shared = new Lazy<PluginEnvironment>(() => new PluginEnvironment());

        public static PluginEnvironment Instance => Shared.Value;

        public FrontHost Host { get; }
        public IContainer Container { get; }
        public IMasterDeliveryClient MasterDelivery { get; }
        /// <summary>
        /// Resolved from the container on each access, so it is the stack the running plug-in works
        /// on.
        /// </summary>
        public IMDOrderStackService Stack => Container.Resolve<IMDOrderStackService>();

        private PluginEnvironment()
        {
            var (_, address) = ClientTests.StartServer();
            Host = NewHost().Install();
            // The settings are saved into the host before the container is built, so they are
            // already there when RunPlugin starts the plug-in. With SendOrderInStatus.created, a
            // new order is taken at once, as RuleTests shows.
            new MasterDeliveryConfigurationService(Host, NewCache(), null).Save(new MasterDeliveryConfig
            {
                Server = address,
                Token = ClientTests.Token,
                DeliverySources = new List<string> { Site },
                PaymentTypes = new List<string> { CardPayment },
                SendOrderInStatus = SendOrderInStatus.created
            });

            var appAssembly = typeof(FrontPlugin).Assembly;
            var frontPlugin = new FrontPlugin();
            var subscription = new CompositeDisposable();
            // Follows the plug-in's own start-up chain; workers and handlers are tied to
            // subscription, which RunPlugin then receives together with the plug-in.
            Container = IikoContext.AddIiko(new ContainerBuilder())
                .AddLogger(() => new LoggerConfiguration(), frontPlugin.GetTags)
                .AddAndRegisterWorkers(appAssembly, subscription)
                .AddAndRegisterHandlers(appAssembly, subscription)
                .AddPluginConfigurations(frontPlugin)
                .AddGeneralConstantsService<GeneralConstantsService>()
                .RegisterScreens(appAssembly)
                .RegisterServices(appAssembly)
                .Build(ContainerBuildOptions.None)
                .SetContainerToLocator(Plugin.Sdk.Wpf.PluginContext.SetContainer)
                .SetReactiveLifetimeScope()
                .CreateAllWithPrecreationAttribute()
                .RunPlugin(frontPlugin, subscription);
            // The client resolved from the plug-in's own container, so tests reach the server with
            // the address and token that were saved.
            MasterDelivery = Container.Resolve<IMasterDeliveryClient>();
        }

        /// <summary>A cache of its own (a plain CachingService shares one with every other)</summary>
        public static IAppCache NewCache() => new CachingService(new MemoryCacheProvider(new MemoryCache(new MemoryCacheOptions())));

        /// <summary>iikoFront with the plug-in's user, a courier, payment types, cancel causes and removal types</summary>
        public static FrontHost NewHost()
        {
            // A fresh temporary ConfigsDirectory for each host keeps settings saved by one host
            // from being read by another; FirstStart_ReadsTheBaseSettings depends on this.
            var host = new FrontHost
            {
                ConfigsDirectory = Path.Combine(Path.GetTempPath(), "md-plugin-" + Guid.NewGuid()),
                Restaurant = new Restaurant { Name = "Пиццерия на Ленина", DepartmentId = DepartmentId }
            };
            // The pin comes from GeneralConstantsService, the same source the plug-in is
            // registered with.
            host.Users.Add(new User { Name = "Плагин", Pin = new GeneralConstantsService().IikoUserPin, Roles = { new Named("Кассир") } });
            // A system user with the courier role sits next to the ordinary courier; GetCourier is
            // expected to pass over it.
            host.Users.Add(new User { Name = "Служебный курьер", Type = UserType.System, Roles = { new Named("Курьер") } });
            host.Users.Add(new User { Name = "Курьер Master Delivery", Roles = { new Named("Курьер") } });
            host.PaymentTypes.Add(new PaymentType { Name = "Наличные", Kind = PaymentTypeKind.Cash });
            host.PaymentTypes.Add(new PaymentType { Name = CardPayment, Kind = PaymentTypeKind.Card });
            // The order matters: CancellationTests cancels with CancelCauses[0], and
            // GetCancelCause is expected to pick "Другое" while it is present.
            host.CancelCauses.Add(new Named("Удаление данных в ресторане"));
            host.CancelCauses.Add(new Named("Другое"));
            // CancellationTests expects the items of an order cancelled from the server to be
            // deleted with this no-write-off removal type.
            host.RemovalTypes.Add(new RemovalType { Name = "Без списания", WriteoffType = WriteoffType.WithoutWriteoff });
            host.RemovalTypes.Add(new RemovalType { Name = "Списание", WriteoffType = WriteoffType.Writeoff });
            return host;
        }

        /// <summary>A new delivery order: a pizza and a compound pizza, paid with the payment type named</summary>
        public static DeliveryOrder NewOrder(FrontHost host, string origin, string paymentType) => new DeliveryOrder
        {
            Number = new Random().Next(1000, 9999),
            OriginName = origin,
            Client = new Named("Анна"),
            Phone = "79990001122",
            EstimatedGuestsCount = 2,
            ExpectedDeliverTime = DateTime.Now.AddHours(1),
            Duration = TimeSpan.FromMinutes(40),
            Address = new Address { Region = new Named("Москва"), Street = new Named("Тверская"), House = "7", Flat = "12" },
            Items =
            {
                new ProductItem { Product = new Product { Name = "Маргарита" }, Amount = 2, Cost = 1100 },
                new CompoundItem { PrimaryComponent = new CompoundItemComponent { Product = new Product { Name = "Половинки" } }, Amount = 1, Cost = 750 }
            },
            Payments = { new PaymentItem { Type = host.PaymentTypes.Find(p => p.Name == paymentType) } }
        };

        /// <summary>How the plug-in follows the iiko order now, null when it does not</summary>
        public MasterDeliveryOrder Followed(Guid iikoDeliveryOrderId) => Enum.GetValues(typeof(StatusOrder)).Cast<StatusOrder>()
            .SelectMany(Stack.GetListOrderInStatus)
            .FirstOrDefault(q => q.IikoDeliveryOrderId == iikoDeliveryOrderId);

        /// <summary>Adds the order to iikoFront and waits until the plug-in has created it in Master Delivery</summary>
        public async Task<(DeliveryOrder, Guid)> SendToMasterDelivery(DeliveryOrder order)
        {
            Host.AddDeliveryOrder(order);
            // The plug-in sends the order only on a later worker tick, so the server id is polled
            // for rather than read at once.
            await Eventually(() => Followed(order.Id)?.MasterDeliveryId != null);
            // Followed is called again because the probe's result is not kept; the id is non-null
            // here because Eventually has already asserted it.
            return (order, Followed(order.Id).MasterDeliveryId.Value);
        }

        /// <summary>Waits (at most two and a half ticks of the worker's 30 s timer) until the probe holds</summary>
        public static async Task Eventually(Func<bool> probe)
        {
            // At most 75 one-second waits, which is 75 s or two and a half 30 s ticks. The probe
            // is checked before each wait, so a probe that is already true returns without any
            // delay.
            for (var waited = 0; waited < 75 && !probe(); waited++)
            {
                await Task.Delay(TimeSpan.FromSeconds(1));
            }
            // The probe is checked once more after the last wait, so a condition that becomes true
            // during the final delay still passes; otherwise the test fails here.
            Xunit.Assert.True(probe());
        }
    }
}
