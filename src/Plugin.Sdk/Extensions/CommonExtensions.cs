/*
 * Provides small conversion and reflection helpers. The parsers return 0 instead of throwing, and
 * type scanning tolerates assemblies whose types cannot all be loaded.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace Plugin.Sdk.Extensions {
    public static class CommonExtensions {
        public static string ToJson(this object value, Formatting formatting) => JsonConvert.SerializeObject(value, formatting);

        /// <summary>
        /// Performs a case-insensitive ordinal substring test. A null value yields false because
        /// the lifted comparison of null with 0 is false.
        /// </summary>
        public static bool ToContains(this string? value, string part) =>
            value?.IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0;

        /// <summary>
        /// Currency style allows symbols, group separators and parentheses, so "(1,234.50)" under
        /// en-US gives -1234.50. A null culture uses the current culture, and a failed parse
        /// returns 0.
        /// </summary>
        public static decimal ToDecimal(this string value, CultureInfo? culture) =>
            decimal.TryParse(value, NumberStyles.Currency, culture, out var result) ? result : 0;

        public static int ToInt(this string value, CultureInfo? culture) =>
            int.TryParse(value, NumberStyles.Number, culture, out var result) ? result : 0;

        public static Type[] GetLoadableTypes(this Assembly assembly) {
            Type?[] types;
            try {
                types = assembly.GetTypes();
            } catch (ReflectionTypeLoadException e) {
                // The exception still lists the types that loaded and puts null in place of each
                // one that failed.
                types = e.Types;
            }
            return types.Where(Loads).ToArray()!;
        }

        /// <summary>
        /// Drops those nulls. Touching a type with missing dependencies can throw
        /// TypeLoadException, which drops that type as well.
        /// </summary>
        private static bool Loads(Type? type) {
            try {
                return type is not null && typeof(object).IsAssignableFrom(type);
            } catch (TypeLoadException) {
                return false;
            }
        }
    }
}
