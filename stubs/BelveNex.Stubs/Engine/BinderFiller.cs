// Stand-in for the automation engine (a host program): fills a binder from a step element.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace BelveNex.Plugins.Runtime
{
    /// <summary>
    /// Attributes set properties by case-insensitive name; a child element named after a list's
    /// item class adds an item to that list; a child named after a property fills that object.
    /// </summary>
    internal static class BinderFiller
    {
        private const BindingFlags Flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;

        public static void Fill(object target, XElement element)
        {
            Type type = target.GetType();
            foreach (XAttribute attribute in element.Attributes())
            {
                PropertyInfo property = type.GetProperty(attribute.Name.LocalName, Flags);
                if (property != null && property.CanWrite)
                    property.SetValue(target, Convert(attribute.Value, property.PropertyType));
            }

            foreach (XElement child in element.Elements())
            {
                string name = child.Name.LocalName;
                PropertyInfo list = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .FirstOrDefault(p => ItemType(p.PropertyType) != null
                        && string.Equals(ItemType(p.PropertyType).Name, name, StringComparison.OrdinalIgnoreCase));
                if (list != null)
                {
                    IList items = (IList)list.GetValue(target);
                    if (items == null)
                    {
                        items = (IList)Activator.CreateInstance(list.PropertyType);
                        list.SetValue(target, items);
                    }
                    object item = Activator.CreateInstance(ItemType(list.PropertyType));
                    Fill(item, child);
                    items.Add(item);
                    continue;
                }

                PropertyInfo nested = type.GetProperty(name, Flags);
                if (nested == null)
                    throw new BelveNexException(string.Format("'{0}' has no part named '{1}'.", element.Name.LocalName, name));
                object value = nested.GetValue(target);
                if (value == null)
                {
                    value = Activator.CreateInstance(nested.PropertyType);
                    nested.SetValue(target, value);
                }
                Fill(value, child);
            }
        }

        /// <summary>The item class of a list property, or null for anything else.</summary>
        private static Type ItemType(Type type)
        {
            if (type == typeof(string) || !typeof(IList).IsAssignableFrom(type)) return null;
            Type generic = type.GetInterfaces().Concat(new[] { type })
                .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(System.Collections.Generic.IList<>));
            return generic == null ? null : generic.GetGenericArguments()[0];
        }

        private static object Convert(string value, Type type)
        {
            Type underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null)
            {
                if (string.IsNullOrEmpty(value)) return null;
                type = underlying;
            }
            if (type == typeof(string)) return value;
            if (type.IsEnum) return Enum.Parse(type, value, true);
            if (type == typeof(bool)) return bool.Parse(value);
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
