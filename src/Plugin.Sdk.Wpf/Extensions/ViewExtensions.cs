/*
 * Prepares WPF for the plug-in and registers its screens with Autofac. Initialize must run before
 * any view is used. If the host has no Application, it starts one on its own background STA thread
 * and waits until it is running. Either way, ReactiveUI's main-thread scheduler is then pointed at
 * that application's dispatcher. RegisterScreens scans an assembly for views, registered as their
 * closed IViewFor<> interfaces, and routable view models, registered as themselves, and adds the
 * dialog service.
 */
using System.Reactive.Concurrency;
using System.Reflection;
using System.Threading;
using System.Windows;
using Autofac;
using Plugin.Sdk.Extensions;
using Plugin.Sdk.Wpf.Interfaces;
using Plugin.Sdk.Wpf.Services;
using ReactiveUI;

namespace Plugin.Sdk.Wpf.Extensions
{
    public static class ViewExtensions
    {
        public static void Initialize(Application? application)
        {
            if (application is null)
            {
                using var started = new ManualResetEventSlim();
                // The lambda assigns the captured parameter, so after the wait the application
                // variable holds the new instance.
                var thread = new Thread(() =>
                {
                    // OnExplicitShutdown keeps the dispatcher running after windows close, so
                    // later dialogs still have a live thread.
                    application = new Application { ShutdownMode = ShutdownMode.OnExplicitShutdown };
                    // Startup is raised only once Run has begun, so the wait below ends when the
                    // dispatcher can accept work.
                    application.Startup += (_, _) => started.Set();
                    application.Run();
                });
                thread.SetApartmentState(ApartmentState.STA);
                thread.IsBackground = true;
                thread.Start();
                started.Wait();
            }

            RxApp.MainThreadScheduler = new DispatcherScheduler(application!.Dispatcher);
        }

        public static ContainerBuilder RegisterScreens(this ContainerBuilder builder, Assembly assembly)
        {
            var types = assembly.GetLoadableTypes();
            builder.RegisterTypes(types).AsClosedTypesOf(typeof(IViewFor<>));
            builder.RegisterTypes(types).AssignableTo<IRoutableViewModel>().AsSelf();
            builder.RegisterType<DialogService>().As<IDialogService>();
            return builder;
        }
    }
}
