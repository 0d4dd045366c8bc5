/*
 * Checks the plugin's start-up. The container resolves credentials for the host user and the main
 * services, and the configuration service registered in Autofac is the same instance that Splat's
 * locator returns. The logger writes to the console, and both buttons exist until the shared
 * subscription is disposed.
 */
using System;
using System.IO;
using System.Linq;
using Autofac;
using Clients.NGenius.Interfaces;
using Clients.NGenius.Models;
using Plugin.App.Interfaces;
using Plugin.App.Services;
using Plugin.Sdk.Services;
using Resto.Front.Api.Data.Security;
using Splat;
using Xunit;

namespace Plugin.Tests
{
    public class StartTests : PluginTest
    {
        [Fact]
        public void Start_resolves_the_services_and_adds_both_buttons_until_the_subscription_is_disposed()
        {
            Assert.Equal(Host.Users[0].Id, Container.Resolve<ICredentials>().Id);
            Assert.NotNull(Container.Resolve<IOrderService>());
            Assert.NotNull(Container.Resolve<ITipsService>());
            Assert.NotNull(Container.Resolve<IViewService>());
            Assert.NotNull(Container.Resolve<INGeniusClient>());
            Assert.Same(Container.Resolve<NGeniusConfigurationService>(),
                Locator.Current.GetService<BaseConfigurationService<NGeniusConfiguration>>());
            // Console output is swapped for a StringWriter just around the log call so the warning
            // text can be checked, then restored.
            var console = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            Container.Resolve<Serilog.ILogger>().Warning("Started {Plugin}", "N-Genius");
            Console.SetOut(console);
            Assert.Contains("WARN  Started \"N-Genius\"", log.ToString());
            Assert.Equal(new[] { "N-Genius: settings", "N-Genius: tips" }, Host.Buttons.OrderBy(caption => caption));

            Subscription.Dispose();

            Assert.Empty(Host.Buttons);
        }
    }
}
