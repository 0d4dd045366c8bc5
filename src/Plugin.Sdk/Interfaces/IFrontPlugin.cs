/*
 * Defines what a plug-in supplies: its own container registrations, a start step given the built
 * container and a shared subscription, a stop step, and tags for log events.
 */
using System.Collections.Generic;
using System.Reactive.Disposables;
using Autofac;

namespace Plugin.Sdk.Interfaces {
    public interface IFrontPlugin {
        void Configuration(ContainerBuilder builder);
        void Run(IContainer container, CompositeDisposable subscription);
        void Stop(IContainer container);
        Dictionary<string, string> GetTags(IComponentContext context);
    }
}
