/*
 * Plugin definition used by EntryPoint. Configuration registers a cache, a factory for the stored
 * payment configuration and the app services. Run resolves operation, view and tips services and
 * adds two buttons: one in the plugins menu opens the settings screen, one on the order edit
 * screen shows tips for that order. The tips button acts only when the tips service reports tips
 * configured for the order. Stop does nothing and GetTags adds no log tags.
 */
using System.Collections.Generic;
using System.Reactive.Disposables;
using Autofac;
using LazyCache;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using Plugin.App.Wpf.ViewModels;
using Plugin.Sdk.Interfaces;
using Plugin.Sdk.Wpf;
using Clients.NGenius.Interfaces;
using Clients.NGenius.Models;
using Clients.NGenius.Services;
using Plugin.App.Services;

namespace Plugin
{
    /// <summary>
    /// FrontPlugin plugin definition class. 
    /// </summary>
    public class FrontPlugin: IFrontPlugin
    {

        public void Configuration(ContainerBuilder builder)
        {
            // CachingService
            builder.Register(_ => new CachingService()).As<IAppCache>().SingleInstance();
            
            // Registered with Autofac's default per-dependency lifetime, so every resolve calls
            // Get again and sees the currently stored configuration.
            builder.Register(ctx =>
                    ctx.Resolve<Sdk.Services.BaseConfigurationService<NGeniusConfiguration>>()?.Get())
                .AsSelf();
                
            // Services
            builder.RegisterType<OrderService>().As<IOrderService>().SingleInstance();
            // These two are per-dependency, so each resolve gives a new instance;
            // ConfigurationViewModel relies on this to build a client with its own configuration
            // parameter.
            builder.RegisterType<ViewService>().As<IViewService>();
            builder.RegisterType<NGeniusClient>().As<INGeniusClient>();
            // Single instances: every consumer shares one payment service and one tips service.
            builder.RegisterType<PaymentService>().As<IPaymentService>().SingleInstance();
            builder.RegisterType<TipsService>().As<ITipsService>().SingleInstance();
        }

        public void Run(IContainer container, CompositeDisposable subscription)
        {
            var operationService = container.Resolve<Resto.Front.Api.IOperationService>();
            var viewService = container.Resolve<IViewService>();
            var tipsService = container.Resolve<ITipsService>();

            // The disposable returned for each button goes into the shared subscription, so
            // EntryPoint.Dispose removes the buttons.
            subscription.Add(operationService.AddButtonToPluginsMenu("N-Genius: settings",
                x => viewService.ShowConfiguration(x.vm)));
            subscription.Add(operationService.AddButtonToOrderEditScreen("N-Genius: tips", x =>
            {
                // When the check fails the button press does nothing; otherwise the view is shown
                // before tips are added to the order.
                if (tipsService.IsConfigurePluginTips(x.os, x.order.Id))
                {
                    viewService.ShowTips(x.order);
                    tipsService.AddTipsToOrder(x.os, x.order.Id);
                }
            }));
        }

        /// <summary>
        /// RMS calls this function when plugin is unloaded.
        /// </summary>
        public void Stop(IContainer container)
        {
            
        }
        

        /// <inheritdoc />
        public Dictionary<string, string> GetTags(IComponentContext context)
        {
            // An empty dictionary, so the logger gets no extra tags.
            return new Dictionary<string, string>();
        }
    }
}
