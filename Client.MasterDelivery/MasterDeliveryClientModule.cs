/*
 * Autofac module that registers MasterDeliveryClient as IMasterDeliveryClient, with a new instance
 * per resolve under Autofac's default lifetime.
 */
using Autofac;
using Client.MasterDelivery.Interfaces;
using Client.MasterDelivery.Services;

namespace Client.MasterDelivery
{
    public class MasterDeliveryClientModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterType<MasterDeliveryClient>().As<IMasterDeliveryClient>();
        }
    }
}
