/*
 * Host-facing plugin class. The constructor builds an Autofac container in one chain that scans
 * this assembly for workers, handlers, screens, services and payment processors. It publishes the
 * container to the shared plugin context and starts FrontPlugin. Disposables created along the way
 * collect in _subscription. Dispose stops the plugin, disposes the container and then the
 * subscriptions, each in its own try block so one failure does not skip the rest. Construction
 * errors are logged, not rethrown.
 */
using System;
using System.Reactive.Disposables;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using Autofac;
using Plugin.App.Services;
using Plugin.Sdk.Extensions.Builder;
using Plugin.Sdk.Extensions.Container;
using Plugin.Sdk.Wpf.Extensions;
using Resto.Front.Api;
using Resto.Front.Api.Attributes;
using Resto.Front.Api.V7;
using LoggerContext = Plugin.Sdk.Extensions.Builder.LoggerContext;

namespace Plugin
{
    [PluginLicenseModuleId(21016318)]
    public class EntryPoint: Resto.Front.Api.IFrontPlugin
    {
        /// <summary>
        /// Collects subscriptions from registration and the buttons added in FrontPlugin.Run;
        /// disposed last in Dispose.
        /// </summary>
        private readonly CompositeDisposable _subscription = new();
        private readonly IContainer _container;
        private readonly Sdk.Interfaces.IFrontPlugin _frontPlugin;
        public EntryPoint()
        {
            try
            {
                var assembly = Assembly.GetExecutingAssembly();
                
                // Init
                ViewExtensions.Initialize(Application.Current);
                
                // Created before the builder because its GetTags and configurations are fed into
                // the chain.
                _frontPlugin = new FrontPlugin();

                // Build must follow every registration, and publishing the container comes before
                // RunPlugin so code that resolves through the plugin context, such as
                // ConfigurationViewModel.Save, works once Run has started.
                _container = new ContainerBuilder()
                    .AddIiko()
                    .AddLogger(() => new Serilog.LoggerConfiguration(), _frontPlugin.GetTags)
                    .AddAndRegisterWorkers(assembly, _subscription)
                    .AddAndRegisterHandlers(assembly, _subscription)
                    .AddPluginConfigurations(_frontPlugin)
                    .AddGeneralConstantsService<GeneralConstantsService>()
                    .RegisterScreens(assembly)
                    .RegisterServices(assembly)
                    .AddAndRegisterPaymentProcessors(assembly, _subscription)
                    .Build()
                    .SetContainerToLocator(Sdk.Wpf.PluginContext.SetContainer)
                    .SetReactiveLifetimeScope()
                    .CreateAllWithPrecreationAttribute()
                    .RunPlugin(_frontPlugin, _subscription);
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so the host still gets an instance even
                // when startup failed.
                PluginContext.Log.Error(ex.Message, ex);
            }
        }

        public void Dispose()
        {
            try
            {
                // Stop runs first, while the container it receives is still alive.
                _frontPlugin.Stop(_container);
            }
            catch (InvalidComObjectException ex)
            {
                // InvalidComObjectException is logged as a warning, other exceptions as errors;
                // the same split repeats for each teardown step.
                PluginContext.Log.Warn(ex.Message);
            }
            catch (Exception ex)
            {
                PluginContext.Log.Error(ex.Message, ex);
            }

            try
            {
                _container.Dispose();
            }
            catch (InvalidComObjectException ex)
            {
                PluginContext.Log.Warn(ex.Message);
            }
            catch (Exception ex)
            {
                PluginContext.Log.Error(ex.Message, ex);
            }

            try
            {
                _subscription.Dispose();
            }
            catch (InvalidComObjectException ex)
            {
                PluginContext.Log.Warn(ex.Message);
            }
            catch (Exception ex)
            {
                PluginContext.Log.Error(ex.Message, ex);
            }
            
            // Flushing after all teardown steps lets messages logged during disposal reach their
            // sinks.
            Serilog.Log.CloseAndFlush();
            PluginContext.Log.Info("Plugin stopped.");
        }

    }
}
