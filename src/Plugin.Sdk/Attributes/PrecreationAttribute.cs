/*
 * Is a marker attribute, allowed only on classes, that carries no data.
 */
using System;

namespace Plugin.Sdk.Attributes {
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PrecreationAttribute : Attribute { }
}
