/*
 * Provides MasterDeliveryConfig settings by specializing BaseConfigurationService with a base XML
 * file name, a working XML file name and a fallback configuration. The constructor only passes the
 * integration service, cache and logger to the base class.
 */
using System.Collections.Generic;
using Client.MasterDelivery.Models;
using LazyCache;
using Plugin.Sdk.Services;
using Resto.Front.Api;
using Serilog;

namespace Plugin.App.Services;

public class MasterDeliveryConfigurationService: BaseConfigurationService<MasterDeliveryConfig>
{
    public MasterDeliveryConfigurationService(IPluginIntegrationService integrationService, IAppCache appCache, ILogger logger) : base(integrationService, appCache, logger)
    {
    }

    /// <summary>
    /// The fallback has an empty server, token and delivery-source list. PaymentTypes is not set
    /// here, so readers such as the order worker replace a null value with an empty list.
    /// </summary>
    protected override MasterDeliveryConfig GetDefaultConfig()
    {
        return new MasterDeliveryConfig
        {
            Server = string.Empty,
            Token = string.Empty,
            DeliverySources = new List<string>()
        };
    }

    protected override string BaseConfigFileName => "base.master_delivery_config.xml";
    protected override string ConfigFileName => "master_delivery_config.xml";
}
