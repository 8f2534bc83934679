using System;
using System.Collections.Generic;
using System.Reflection;
using BelveNex.Constructs.v11;

namespace BelveNex.Triggers.Stock.UI
{
    /// <summary>
    /// The settings of a trigger by name: the simple-typed (text, number, flag, enum, date)
    /// read/write properties that the trigger construct declares itself, apart from its type and
    /// its Empty flag.
    /// </summary>
    public class TriggerBinder : IBinder
    {
        public TriggerBinder(IDictionary<string, Type> types, IDictionary<string, object> values)
        {
            Types = new Dictionary<string, Type>(types);
            Values = new Dictionary<string, object>(values);
        }

        /// <summary>
        /// The type of each setting.
        /// </summary>
        public Dictionary<string, Type> Types { get; private set; }

        public Dictionary<string, object> Values { get; private set; }

        /// <summary>
        /// Reads the settings of the trigger construct.
        /// </summary>
        public static TriggerBinder From(TriggerConstruct trigger)
        {
            Dictionary<string, Type> types = new Dictionary<string, Type>();
            Dictionary<string, object> values = new Dictionary<string, object>();
            foreach (PropertyInfo property in GetSettings(trigger.GetType()))
            {
                types[property.Name] = property.PropertyType;
                values[property.Name] = property.GetValue(trigger, null);
            }

            return new TriggerBinder(types, values);
        }

        public void Save(TriggerConstruct trigger)
        {
            foreach (PropertyInfo property in GetSettings(trigger.GetType()))
            {
                object value;
                if (Values.TryGetValue(property.Name, out value))
                {
                    property.SetValue(trigger, value, null);
                }
            }
        }

        private static IEnumerable<PropertyInfo> GetSettings(Type triggerType)
        {
            foreach (PropertyInfo property in triggerType.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!typeof(TriggerConstruct).IsAssignableFrom(property.DeclaringType)
                    || !property.CanRead || !property.CanWrite || property.GetIndexParameters().Length > 0
                    || property.Name == "Empty" || property.Name == "TriggerType")
                {
                    continue;
                }

                if (IsSimple(Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType))
                {
                    yield return property;
                }
            }
        }

        private static bool IsSimple(Type type)
        {
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                || type == typeof(DateTime) || type == typeof(TimeSpan);
        }
    }
}
