/*
 * Holds one Autofac container statically; Container stays null until SetContainer is called.
 */
using Autofac;

namespace Plugin.Sdk.Wpf
{
    public static class PluginContext
    {
        public static IContainer Container { get; private set; } = null!;

        public static void SetContainer(IContainer container)
        {
            Container = container;
        }
    }
}
