/*
 * Start-up steps on a built Autofac container, each returning the same container so they chain.
 * They hand the container to a setter, mirror its typed services into Splat's Locator, eagerly
 * resolve the classes marked [Precreation], and then run the plug-in with a disposable bag.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reflection;
using Autofac;
using Autofac.Core;
using Plugin.Sdk.Attributes;
using Plugin.Sdk.Interfaces;
using Splat;

namespace Plugin.Sdk.Extensions.Container {
    public static class ContainerExtensions {
        public static IContainer SetContainerToLocator(this IContainer container, Action<IContainer> set) {
            set(container);
            return container;
        }

        public static IContainer SetReactiveLifetimeScope(this IContainer container) {
            foreach (var service in container.ComponentRegistry.Registrations.SelectMany(r => r.Services).OfType<TypedService>()) {
                // Each Locator entry resolves from the container on every call, so Autofac's
                // lifetimes still apply.
                Locator.CurrentMutable.Register(() => container.Resolve(service.ServiceType), service.ServiceType);
            }
            return container;
        }

        public static IContainer CreateAllWithPrecreationAttribute(this IContainer container) {
            foreach (var registration in container.ComponentRegistry.Registrations
                                                  .Where(r => r.Activator.LimitType.GetCustomAttribute<PrecreationAttribute>() is not null)) {
                // Only the first listed service is resolved, which is enough to construct the
                // component.
                container.ResolveService(registration.Services.First());
            }
            return container;
        }

        public static IContainer RunPlugin(this IContainer container, IFrontPlugin plugin, CompositeDisposable subscription) {
            plugin.Run(container, subscription);
            return container;
        }
    }
}
