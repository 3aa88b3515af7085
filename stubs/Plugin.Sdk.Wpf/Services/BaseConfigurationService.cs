// Stand-in for the maker's plug-in SDK: settings kept as an XML file.
using System;
using System.IO;
using System.Reactive.Subjects;
using System.Xml.Serialization;
using LazyCache;
using Resto.Front.Api;
using Serilog;

namespace Plugin.Sdk.Services
{
    /// <summary>
    /// Reads the settings from <see cref="ConfigFileName"/> in the folder that iikoFront gives the plug-in,
    /// else from <see cref="BaseConfigFileName"/> beside the plug-in, else <see cref="GetDefaultConfig"/>; saves to the former.
    /// </summary>
    public abstract class BaseConfigurationService<T> where T : class
    {
        private readonly IPluginIntegrationService _integrationService;
        private readonly IAppCache _appCache;
        private readonly ILogger _logger;
        private readonly Subject<T> _changed = new Subject<T>();

        protected BaseConfigurationService(IPluginIntegrationService integrationService, IAppCache appCache, ILogger logger)
        {
            _integrationService = integrationService;
            _appCache = appCache;
            _logger = logger;
        }

        protected abstract T GetDefaultConfig();
        protected abstract string BaseConfigFileName { get; }
        protected abstract string ConfigFileName { get; }

        /// <summary>Settings after each <see cref="Save"/>.</summary>
        public IObservable<T> Changed => _changed;

        private string CacheKey => GetType().FullName;
        private string ConfigPath => Path.Combine(_integrationService.GetConfigsDirectoryPath(), ConfigFileName);

        public T Get() => _appCache.GetOrAdd(CacheKey, Read);

        public void Save(T config)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath));
            using (var stream = File.Create(ConfigPath))
            {
                new XmlSerializer(typeof(T)).Serialize(stream, config);
            }
            _appCache.Add(CacheKey, config);
            _logger?.Information("Settings saved to {Path}", ConfigPath);
            _changed.OnNext(config);
        }

        private T Read()
        {
            // CodeBase: where the plug-in was loaded from, even when its assembly runs from a shadow copy
            var basePath = Path.Combine(Path.GetDirectoryName(new Uri(GetType().Assembly.CodeBase).LocalPath), BaseConfigFileName);
            foreach (var path in new[] { ConfigPath, basePath })
            {
                if (File.Exists(path))
                {
                    using (var stream = File.OpenRead(path))
                    {
                        _logger?.Information("Settings read from {Path}", path);
                        return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
                    }
                }
            }
            return GetDefaultConfig();
        }
    }
}
