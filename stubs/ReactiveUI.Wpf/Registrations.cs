// Stand-in for the ReactiveUI.WPF package, which is not served here: only the Registrations that ReactiveUI 20 loads by name
// at start-up, with the view activation for FrameworkElement and the observer for dependency properties.
using System;
using System.ComponentModel;
using System.Reactive.Linq;
using System.Reflection;
using System.Windows;
using Expression = System.Linq.Expressions.Expression;

namespace ReactiveUI.Wpf
{
    public class Registrations : IWantsToRegisterStuff
    {
        /// <summary>
        /// This stub registers only these two services and leaves RxApp.MainThreadScheduler
        /// untouched. The ReactiveUI.WPF package also registers type converters and binding hooks
        /// and, outside a unit-test runner, points the main-thread scheduler at the WPF dispatcher.
        /// </summary>
        public void Register(Action<Func<object>, Type> registerFunction)
        {
            registerFunction(() => new ActivationForViewFetcher(), typeof(IActivationForViewFetcher));
            registerFunction(() => new DependencyObjectObservableForProperty(), typeof(ICreatesObservableForProperty));
        }
    }

    public class ActivationForViewFetcher : IActivationForViewFetcher
    {
        public int GetAffinityForView(Type view) => typeof(FrameworkElement).IsAssignableFrom(view) ? 10 : 0;

        public IObservable<bool> GetActivationForView(IActivatableView view)
        {
            var element = (FrameworkElement)view;
            var loaded = Observable.FromEventPattern<RoutedEventHandler, RoutedEventArgs>(h => element.Loaded += h, h => element.Loaded -= h);
            var unloaded = Observable.FromEventPattern<RoutedEventHandler, RoutedEventArgs>(h => element.Unloaded += h, h => element.Unloaded -= h);
            return loaded.Select(_ => true).Merge(unloaded.Select(_ => false)).StartWith(element.IsLoaded).DistinctUntilChanged();
        }
    }

    public class DependencyObjectObservableForProperty : ICreatesObservableForProperty
    {
        public int GetAffinityForObject(Type type, string propertyName, bool beforeChanged = false) =>
            !beforeChanged && typeof(DependencyObject).IsAssignableFrom(type) && Find(type, propertyName) is not null ? 4 : 0;

        public IObservable<IObservedChange<object, object?>> GetNotificationForProperty(object sender, Expression expression, string propertyName, bool beforeChanged = false, bool suppressWarnings = false)
        {
            var descriptor = DependencyPropertyDescriptor.FromProperty(Find(sender.GetType(), propertyName), sender.GetType());
            return Observable.Create<IObservedChange<object, object?>>(observer =>
            {
                EventHandler changed = (_, _) => observer.OnNext(new ObservedChange<object, object?>(sender, expression, default));
                descriptor.AddValueChanged(sender, changed);
                return () => descriptor.RemoveValueChanged(sender, changed);
            });
        }

        private static DependencyProperty? Find(Type type, string propertyName) =>
            type.GetField(propertyName + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)?.GetValue(null) as DependencyProperty;
    }
}
