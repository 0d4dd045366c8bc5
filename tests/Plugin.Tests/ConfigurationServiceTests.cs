/*
 * Checks the order in which BaseConfigurationService<NGeniusConfiguration> picks its values. With
 * an empty config folder it gives localhost:8085, then a base.n-genius_config.xml file is used,
 * then whatever Save wrote; a malformed n-genius_config.xml is treated as absent. The constructor
 * creates the host's config folder so that the tests can write files into it.
 */
using System.IO;
using Autofac;
using Clients.NGenius.Models;
using Plugin.Sdk.Services;
using Xunit;

namespace Plugin.Tests
{
    public class ConfigurationServiceTests : PluginTest
    {
        private readonly BaseConfigurationService<NGeniusConfiguration> _configuration;

        public ConfigurationServiceTests()
        {
            _configuration = Container.Resolve<BaseConfigurationService<NGeniusConfiguration>>();
            Directory.CreateDirectory(Host.ConfigsDirectoryPath);
        }

        [Fact]
        public void Load_takes_the_default_then_the_base_file_then_what_Save_wrote()
        {
            Assert.Equal(("localhost", 8085), Read(_configuration.Load()));
            WriteFile("base.n-genius_config.xml", "<NGeniusConfiguration><Host>base.terminal</Host><Port>9000</Port></NGeniusConfiguration>");
            // Get already sees the file written after the first Load, so that Load left nothing
            // cached that would hide the base file.
            Assert.Equal(("base.terminal", 9000), Read(_configuration.Get()));

            _configuration.Save(new NGeniusConfiguration { Host = "terminal", Port = 9001, Debug = true });

            Assert.Equal(("terminal", 9001), Read(_configuration.Load()));
            Assert.True(_configuration.Load().Debug);
            Assert.Equal(("terminal", 9001), Read(_configuration.Get()));
        }

        [Fact]
        public void A_config_file_that_does_not_read_is_taken_as_absent()
        {
            WriteFile("n-genius_config.xml", "<NGeniusConfiguration><Port>not a port");

            Assert.Equal(("localhost", 8085), Read(_configuration.Load()));
        }

        private void WriteFile(string name, string text) => File.WriteAllText(Path.Combine(Host.ConfigsDirectoryPath, name), text);

        private static (string, int) Read(NGeniusConfiguration configuration) => (configuration.Host, configuration.Port);
    }
}
