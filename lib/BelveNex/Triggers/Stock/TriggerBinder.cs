using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Serialization;
using BelveNex.Constructs.v11;
using BelveNex.Triggers.Stock.UI.Editors;

namespace BelveNex.Triggers.Stock.UI
{
    /// <summary>
    /// The settings of a trigger by name: the TriggerConstruct members TriggerSettings names for
    /// its type. Simple settings are text, numbers, flags, enums and dates; list settings are
    /// copies of the construct's lists, whose items are of the type ItemTypes gives.
    /// </summary>
    public class TriggerBinder : IBinder
    {
        public TriggerBinder(IDictionary<string, Type> types, IDictionary<string, object> values)
        {
            Types = new Dictionary<string, Type>(types);
            Values = new Dictionary<string, object>(values);
            ItemTypes = new Dictionary<string, Type>();
            foreach (string name in Types.Keys)
            {
                Type itemType = GetItemType(name);
                if (itemType != null)
                {
                    ItemTypes[name] = itemType;
                }
            }
        }

        /// <summary>
        /// The type of each setting.
        /// </summary>
        public Dictionary<string, Type> Types { get; private set; }

        public Dictionary<string, object> Values { get; private set; }

        /// <summary>
        /// The item type of each list setting.
        /// </summary>
        public Dictionary<string, Type> ItemTypes { get; private set; }

        /// <summary>
        /// Reads the settings of the trigger construct's type.
        /// </summary>
        public static TriggerBinder From(TriggerConstruct trigger)
        {
            Dictionary<string, Type> types = new Dictionary<string, Type>();
            Dictionary<string, object> values = new Dictionary<string, object>();
            foreach (string name in TriggerSettings.For(trigger.TriggerType))
            {
                PropertyInfo property = typeof(TriggerConstruct).GetProperty(name);
                types[name] = property.PropertyType;
                values[name] = CopyList(property.GetValue(trigger, null));
            }

            return new TriggerBinder(types, values);
        }

        public void Save(TriggerConstruct trigger)
        {
            foreach (string name in TriggerSettings.For(trigger.TriggerType))
            {
                object value;
                if (Values.TryGetValue(name, out value))
                {
                    typeof(TriggerConstruct).GetProperty(name).SetValue(trigger, CopyList(value), null);
                }
            }
        }

        /// <summary>
        /// A schedule of the Holidays type launches on the holidays of its HolidayCountry: their
        /// dates, from the server's holiday list, become its Day list. A category the list does
        /// not have leaves Day as it is.
        /// </summary>
        public void TakeHolidayDates(string holidayContent)
        {
            object scheduleType;
            object category;
            if (Values.TryGetValue("ScheduleType", out scheduleType) && scheduleType is ScheduleType && (ScheduleType)scheduleType == ScheduleType.Holidays
                && Values.TryGetValue("HolidayCountry", out category) && HolidayCalendar.GetCategories(holidayContent).Contains(category as string))
            {
                Values["Day"] = new ArrayList(HolidayCalendar.GetDates(holidayContent, (string)category));
            }
        }

        private static Type GetItemType(string name)
        {
            PropertyInfo property = typeof(TriggerConstruct).GetProperty(name);
            if (property == null || !typeof(IList).IsAssignableFrom(property.PropertyType))
            {
                return null;
            }

            if (property.PropertyType.IsGenericType)
            {
                return property.PropertyType.GetGenericArguments()[0];
            }

            XmlArrayItemAttribute item = property.GetCustomAttribute<XmlArrayItemAttribute>();
            return item != null ? item.Type : typeof(object);
        }

        /// <summary>
        /// A new list of the same type with the same items; anything else as it is.
        /// </summary>
        private static object CopyList(object value)
        {
            IList list = value as IList;
            if (list == null)
            {
                return value;
            }

            IList copy = (IList)Activator.CreateInstance(value.GetType());
            foreach (object item in list)
            {
                copy.Add(item);
            }
            return copy;
        }
    }
}
