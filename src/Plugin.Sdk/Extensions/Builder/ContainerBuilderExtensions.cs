/*
 * Provides Autofac registration helpers that wire a plug-in's container before it is built. Host
 * services come from the static PluginContext, and the iiko login by PIN is shared. Logging goes
 * through a Serilog logger that is also written into the static Log.Logger. Services are found by
 * the namespace of their base type. Workers, handlers and payment processors are found by name
 * suffix. These are created as soon as the container is built, and their disposal is handed to the
 * caller's CompositeDisposable rather than to the container.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reflection;
using Autofac;
using Plugin.Sdk.Interfaces;
using Resto.Front.Api;
using Resto.Front.Api.Data.Security;
using Serilog;
using IFrontPlugin = Plugin.Sdk.Interfaces.IFrontPlugin;

namespace Plugin.Sdk.Extensions.Builder {
    public static class ContainerBuilderExtensions {
        public static ContainerBuilder AddIiko(this ContainerBuilder builder) {
            // These lambdas are not singletons, so each resolve reads PluginContext again.
            // PluginContext.Initialize must have run before the first resolve.
            builder.Register(_ => PluginContext.Operations).As<IOperationService>();
            builder.Register(_ => PluginContext.Notifications).As<INotificationService>();
            builder.Register(_ => PluginContext.Integration).As<IPluginIntegrationService>();
            // SingleInstance makes the PIN login happen once, on first resolution, and reuses that
            // session afterwards. It needs an IGeneralConstantsService to be registered, for
            // example through AddGeneralConstantsService.
            builder.Register(ctx => ctx.Resolve<IOperationService>().AuthenticateByPin(ctx.Resolve<IGeneralConstantsService>().IikoUserPin))
                   .As<ICredentials>()
                   .SingleInstance();
            return builder;
        }

        public static ContainerBuilder AddLogger(this ContainerBuilder builder, Func<LoggerConfiguration> configuration,
                                                 Func<IComponentContext, Dictionary<string, string>> tags) {
            builder.Register(ctx => {
                       // Tags are computed from the container when the logger is first resolved.
                       // The same LoggerContext both stamps events with these tags and forwards
                       // them to the iiko log.
                       var context = new LoggerContext(tags(ctx));
                       return Log.Logger = configuration().Enrich.With(context).WriteTo.Sink(context).CreateLogger();
                   })
                   .As<ILogger>()
                   .SingleInstance();
            return builder;
        }

        public static ContainerBuilder AddAndRegisterWorkers(this ContainerBuilder builder, Assembly assembly, CompositeDisposable subscription) =>
            AddAndRegister(builder, assembly, subscription, "Worker");

        public static ContainerBuilder AddAndRegisterHandlers(this ContainerBuilder builder, Assembly assembly, CompositeDisposable subscription) =>
            AddAndRegister(builder, assembly, subscription, "Handler");

        public static ContainerBuilder AddAndRegisterPaymentProcessors(this ContainerBuilder builder, Assembly assembly, CompositeDisposable subscription) =>
            AddAndRegister(builder, assembly, subscription, "PaymentProcessor");

        /// <summary>
        /// The plug-in's registrations land at this point in the chain. Autofac's last registration
        /// for a service wins by default, so call order matters.
        /// </summary>
        public static ContainerBuilder AddPluginConfigurations(this ContainerBuilder builder, IFrontPlugin plugin) {
            plugin.Configuration(builder);
            return builder;
        }

        public static ContainerBuilder AddGeneralConstantsService<T>(this ContainerBuilder builder) where T : IGeneralConstantsService {
            builder.RegisterType<T>().As<IGeneralConstantsService>().SingleInstance();
            return builder;
        }

        public static ContainerBuilder RegisterServices(this ContainerBuilder builder, Assembly assembly) {
            // Only classes whose direct base type lies in one of the two SDK service namespaces
            // are taken, such as a subclass of BaseConfigurationService<T>. Each becomes one
            // shared instance, resolvable as itself or as that base.
            builder.RegisterTypes(assembly.GetLoadableTypes())
                   .Where(type => type.BaseType?.Namespace is "Plugin.Sdk.Services" or "Plugin.Sdk.Wpf.Services")
                   .AsSelf()
                   .As(type => type.BaseType!)
                   .SingleInstance();
            return builder;
        }

        private static ContainerBuilder AddAndRegister(ContainerBuilder builder, Assembly assembly, CompositeDisposable subscription, string kind) {
            // A type qualifies when its name ends with the kind and it is IDisposable, as with an
            // IDisposable OrderWorker. A non-disposable match is skipped without any error.
            // ExternallyOwned leaves disposal to the subscription.
            builder.RegisterTypes(assembly.GetLoadableTypes())
                   .Where(type => type.Name.EndsWith(kind) && typeof(IDisposable).IsAssignableFrom(type))
                   .Keyed<IDisposable>(kind)
                   .SingleInstance()
                   .ExternallyOwned();
            // Resolving the keyed collection at build time constructs every match eagerly.
            // Disposing the subscription later disposes them all.
            builder.RegisterBuildCallback(scope => {
                foreach (var item in scope.ResolveKeyed<IEnumerable<IDisposable>>(kind)) {
                    subscription.Add(item);
                }
            });
            return builder;
        }
    }
}
