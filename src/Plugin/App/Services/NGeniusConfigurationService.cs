/*
 * Specializes the SDK configuration service for the N-Genius settings model. It passes its
 * dependencies to the base class and supplies a default configuration and the two XML file names
 * the base class works with.
 */
using Clients.NGenius.Models;
using LazyCache;
using Plugin.Sdk.Services;
using Resto.Front.Api;
using Serilog;

namespace Plugin.App.Services {
    public class NGeniusConfigurationService : BaseConfigurationService<NGeniusConfiguration> {
        public NGeniusConfigurationService(IPluginIntegrationService integrationService, IAppCache appCache, ILogger logger) : base(
            integrationService,
            appCache,
            logger
        ) { }

        /// <summary>
        /// Fallback settings are Host localhost and Port 8085, with every other property left at
        /// its type default.
        /// </summary>
        protected override NGeniusConfiguration GetDefaultConfig() {
            return new NGeniusConfiguration {
                Host = "localhost",
                Port = 8085
            };
        }

        protected override string BaseConfigFileName => "base.n-genius_config.xml";
        protected override string ConfigFileName     => "n-genius_config.xml";
    }
}
