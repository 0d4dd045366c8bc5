/*
 * Loads and saves one XML-serialized configuration object per subclass in the host's configs
 * directory, caching it under its file name. Reading tries the plug-in's own file, then a base
 * file, then built-in defaults. A missing file, or one that fails to deserialize, counts as
 * absent, and a failed read only logs a warning. Saving always writes the plug-in's own file and
 * replaces the cached value.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using LazyCache;
using Resto.Front.Api;
using Serilog;

namespace Plugin.Sdk.Services {
    public abstract class BaseConfigurationService<T> where T : class {
        /// <summary>
        /// This is static in a generic class, so each T gets its own serializer, built once.
        /// </summary>
        private static readonly XmlSerializer Serializer = new(typeof(T));

        private readonly IPluginIntegrationService _integrationService;
        private readonly IAppCache                 _appCache;
        private readonly ILogger                   _logger;

        protected BaseConfigurationService(IPluginIntegrationService integrationService, IAppCache appCache, ILogger logger) {
            _integrationService = integrationService;
            _appCache           = appCache;
            _logger             = logger;
        }

        protected abstract T      GetDefaultConfig();
        protected abstract string BaseConfigFileName { get; }
        protected abstract string ConfigFileName     { get; }

        /// <summary>
        /// Load reads the disk on every call and leaves the cache untouched.
        /// </summary>
        public T Load() => Read(ConfigFileName) ?? Read(BaseConfigFileName) ?? GetDefaultConfig();

        /// <summary>
        /// The first call loads and caches the result. Later calls return that same object while it
        /// stays cached, so changing it in place affects every caller.
        /// </summary>
        public T Get() => _appCache.GetOrAdd(ConfigFileName, Load);

        public void Save(T configuration) {
            // CreateDirectory does nothing when the directory exists. File.Create then truncates
            // any earlier file.
            Directory.CreateDirectory(_integrationService.GetConfigsDirectoryPath());
            using (var stream = File.Create(PathOf(ConfigFileName))) {
                Serializer.Serialize(stream, configuration);
            }
            // Replacing the cache entry lets Get return the saved object without rereading the
            // file.
            _appCache.Add(ConfigFileName, configuration);
        }

        private string PathOf(string fileName) => Path.Combine(_integrationService.GetConfigsDirectoryPath(), fileName);

        private T? Read(string fileName) {
            var path = PathOf(fileName);
            if (!File.Exists(path)) { return null; }
            try {
                using var stream = File.OpenRead(path);
                return (T)Serializer.Deserialize(stream);
            } catch (Exception e) {
                _logger.Warning(e, "Configuration file {path} does not read", path);
                return null;
            }
        }
    }
}
