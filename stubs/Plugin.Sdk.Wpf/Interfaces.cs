// Stand-in for the maker's plug-in SDK: the contracts that a plug-in implements.
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using Autofac;

namespace Plugin.Sdk.Interfaces
{
    /// <summary>The plug-in's own part: its registrations, start, stop and log tags.</summary>
    public interface IFrontPlugin
    {
        void Configuration(ContainerBuilder builder);
        void Run(IContainer container, CompositeDisposable subscription);
        void Stop(IContainer container);
        Dictionary<string, string> GetTags(IComponentContext context);
    }

    /// <summary>A background worker: one instance, disposed with the plug-in.</summary>
    public interface IWorker : IDisposable
    {
    }

    public interface IGeneralConstantsService
    {
        /// <summary>PIN of the iikoFront user the plug-in acts as.</summary>
        string IikoUserPin { get; }
    }
}

namespace Plugin.Sdk.Attributes
{
    /// <summary>The class is created as soon as the container is built.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PrecreationAttribute : Attribute
    {
    }
}
