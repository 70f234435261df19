/*
 * Helpers that the sync files call without System.Linq: template injection of named values into
 * "{Key}" placeholders, and Contains/Count over sequences.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace Devart.Data.Synchronization.Extensions
{
    internal static class StringExtensions
    {
        /// <summary>
        /// Replaces every "{key}" with the value as invariant text; other placeholders stay.
        /// </summary>
        public static string InjectSingleValue(this string template, string key, object value)
        {
            return template.Replace("{" + key + "}", Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Replaces "{Key}" for each entry of a dictionary, or for each public property of an object
        /// (e.g. an anonymous one). A null object leaves the template as it is.
        /// </summary>
        public static string Inject(this string template, object parameters)
        {
            if (parameters == null)
                return template;

            IDictionary<string, object> values = parameters as IDictionary<string, object>;
            if (values != null)
            {
                foreach (KeyValuePair<string, object> pair in values)
                    template = template.InjectSingleValue(pair.Key, pair.Value);
                return template;
            }

            foreach (PropertyInfo property in parameters.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                template = template.InjectSingleValue(property.Name, property.GetValue(parameters, null));
            return template;
        }
    }

    internal static class EnumerableExtensions
    {
        public static bool Contains<T>(this IEnumerable<T> source, T value, IEqualityComparer<T> comparer)
        {
            foreach (T item in source)
                if (comparer.Equals(item, value))
                    return true;
            return false;
        }

        public static int Count<T>(this IEnumerable<T> source)
        {
            int count = 0;
            foreach (T item in source)
                count++;
            return count;
        }
    }
}
