// Stand-in for the maker's plug-in SDK: iikoFront's services in the container.
using Autofac;
using Plugin.Sdk.Interfaces;
using Resto.Front.Api;
using Resto.Front.Api.Data.Security;

namespace Plugin.Sdk.Services
{
    public static class IikoContext
    {
        /// <summary>
        /// Registers the host's services from <see cref="PluginContext"/>, and the credentials of the user whose PIN the constants give.
        /// </summary>
        public static ContainerBuilder AddIiko(ContainerBuilder builder)
        {
            builder.Register(_ => PluginContext.Operations).As<IOperationService>().ExternallyOwned();
            builder.Register(_ => PluginContext.Notifications).As<INotificationService>().ExternallyOwned();
            builder.Register(_ => PluginContext.Integration).As<IPluginIntegrationService>().ExternallyOwned();
            builder.Register(ctx => ctx.Resolve<IOperationService>().AuthenticateByPin(ctx.Resolve<IGeneralConstantsService>().IikoUserPin))
                .As<ICredentials>()
                .SingleInstance();
            return builder;
        }
    }
}
