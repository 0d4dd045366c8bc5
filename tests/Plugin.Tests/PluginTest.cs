/*
 * Base fixture that boots the whole plugin against an in-memory FrontHost for each test. The
 * constructor sets a fresh cache provider, adds a user with the configured pin and initializes the
 * static plugin context with the host. It then builds the Autofac container, which registers
 * workers, handlers, services, screens and payment processors and runs the plugin. Workers,
 * handlers and processors subscribe into the shared Subscription, which Dispose ends along with
 * the container and the host's configs directory. Because the constructor sets static state, tests
 * in the assembly run one at a time. Helpers add orders and tip payment types to the host.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reactive.Disposables;
using Autofac;
using LazyCache;
using LazyCache.Providers;
using Microsoft.Extensions.Caching.Memory;
using Plugin.App.Services;
using Plugin.Sdk.Extensions.Builder;
using Plugin.Sdk.Extensions.Container;
using Plugin.Sdk.Wpf.Extensions;
using Resto.Front.Api;
using Resto.Front.Api.V7;
using Serilog;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Plugin.Tests
{
    public abstract class PluginTest : IDisposable
    {
        /// <summary>
        /// Each test gets its own host rooted in a new random folder under the temp path.
        /// </summary>
        protected readonly FrontHost Host = new FrontHost(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString()));
        protected readonly CompositeDisposable Subscription = new CompositeDisposable();
        protected readonly IContainer Container;

        protected PluginTest()
        {
            // A new memory cache per test keeps values cached in one test out of the next.
            CachingService.DefaultCacheProvider = new Lazy<ICacheProvider>(() => new MemoryCacheProvider(new MemoryCache(new MemoryCacheOptions())));
            // The host user carries the pin from the constants service, so the plugin's
            // credentials can resolve to this user.
            Host.Users.Add(new User { Pin = new GeneralConstantsService().IikoUserPin });
            PluginContext.Initialize(Host, Host, Host, Host);
            var plugin = new FrontPlugin();
            var assembly = typeof(EntryPoint).Assembly;
            Container = new ContainerBuilder()
                .AddIiko()
                .AddLogger(() => new LoggerConfiguration(), plugin.GetTags)
                .AddAndRegisterWorkers(assembly, Subscription)
                .AddAndRegisterHandlers(assembly, Subscription)
                .AddPluginConfigurations(plugin)
                .AddGeneralConstantsService<GeneralConstantsService>()
                .RegisterScreens(assembly)
                .RegisterServices(assembly)
                .AddAndRegisterPaymentProcessors(assembly, Subscription)
                .Build()
                .SetContainerToLocator(Sdk.Wpf.PluginContext.SetContainer)
                .SetReactiveLifetimeScope()
                .CreateAllWithPrecreationAttribute()
                .RunPlugin(plugin, Subscription);
        }

        protected Order AddOrder(decimal sum)
        {
            // Orders are numbered 1, 2, 3 in the order they are added.
            var order = new Order { Number = Host.Orders.Count + 1, ResultSum = sum };
            Host.Orders.Add(order);
            return order;
        }

        protected PaymentType AddTipPaymentType(bool takenByDonation = true)
        {
            var tip = new PaymentType { Name = GeneralConstantsService.PaymentTipName, SystemKey = GeneralConstantsService.PaymentTipKey };
            Host.PaymentTypes.Add(tip);
            // With takenByDonation false, the donation type lists no payment types, so checks that
            // need a donation taking the tip fail.
            Host.DonationTypes.Add(new DonationType { Name = "Tips", PaymentTypes = takenByDonation ? new[] { tip } : new PaymentType[0] });
            return tip;
        }

        /// <summary>
        /// Binding to port 0 lets the OS choose a free loopback port, which is read back before the
        /// listener is released.
        /// </summary>
        protected static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            Container.Dispose();
            Subscription.Dispose();
            if (Directory.Exists(Host.ConfigsDirectoryPath))
            {
                Directory.Delete(Host.ConfigsDirectoryPath, true);
            }
        }
    }
}
