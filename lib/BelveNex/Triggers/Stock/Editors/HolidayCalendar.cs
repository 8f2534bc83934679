using System;
using System.Collections.Generic;
using System.Globalization;

namespace BelveNex.Triggers.Stock.UI.Editors
{
    /// <summary>
    /// Reads the server's holiday list (ServerPropertiesConstruct.DefaultHolidays): "[category]"
    /// lines, each followed by its holidays as "name,yyyy-MM-dd,calendarCode" lines. Blank lines,
    /// holidays before the first category and dates that do not read are left out.
    /// </summary>
    public static class HolidayCalendar
    {
        private const string DateFormat = "yyyy-MM-dd";

        /// <summary>
        /// The categories, in their order.
        /// </summary>
        public static List<string> GetCategories(string holidayContent)
        {
            List<string> categories = new List<string>();
            foreach (string line in Lines(holidayContent))
            {
                string category = GetCategory(line);
                if (category != null && !categories.Contains(category))
                {
                    categories.Add(category);
                }
            }
            return categories;
        }

        /// <summary>
        /// The dates (yyyy-MM-dd) of the category's holidays, in their order.
        /// </summary>
        public static List<string> GetDates(string holidayContent, string category)
        {
            List<string> dates = new List<string>();
            string current = null;
            foreach (string line in Lines(holidayContent))
            {
                string lineCategory = GetCategory(line);
                if (lineCategory != null)
                {
                    current = lineCategory;
                    continue;
                }

                string[] fields = line.Split(',');
                DateTime date;
                if (current == category && fields.Length > 1
                    && DateTime.TryParseExact(fields[1].Trim(), DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                {
                    dates.Add(date.ToString(DateFormat, CultureInfo.InvariantCulture));
                }
            }
            return dates;
        }

        private static IEnumerable<string> Lines(string text)
        {
            foreach (string line in (text ?? string.Empty).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (line.Trim().Length > 0)
                {
                    yield return line.Trim();
                }
            }
        }

        /// <summary>
        /// The name in a "[name]" line, or null for any other line.
        /// </summary>
        private static string GetCategory(string line)
        {
            return line.Length >= 2 && line[0] == '[' && line[line.Length - 1] == ']' ? line.Substring(1, line.Length - 2).Trim() : null;
        }
    }
}
