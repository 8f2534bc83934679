using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using BelveNex.Constructs.v11;
using BelveNex.Utilities.v11;

namespace BelveNex.SMC.GUI.Utilities
{
    /// <summary>
    /// Converts the server's holiday list and describes exclusion periods.
    /// 
    /// The holiday list (ServerPropertiesConstruct.DefaultHolidays) is text with one line per
    /// entry: a category line "[name]" followed by that category's holidays, one
    /// "name,date,calendarCode" line each, the date written as yyyy-MM-dd. For example:
    ///   [United States]
    ///   New Year's Day,2024-01-01,0
    ///   Independence Day,2024-07-04,0
    /// Blank lines, and holiday lines before the first category, are ignored.
    /// </summary>
    public static class Utility
    {
        private const string DateFormat = "yyyy-MM-dd";

        /// <summary>
        /// The categories of the holiday list, in their order, each with its holidays.
        /// </summary>
        public static Dictionary<string, List<HolidayGUIConstruct>> GenerateHolidayCollections(string defaultHolidays)
        {
            Dictionary<string, List<HolidayGUIConstruct>> collections = new Dictionary<string, List<HolidayGUIConstruct>>();
            List<HolidayGUIConstruct> current = null;

            foreach (string line in SplitLines(defaultHolidays))
            {
                string category = GetCategoryName(line);
                if (category != null)
                {
                    if (!collections.TryGetValue(category, out current))
                    {
                        current = new List<HolidayGUIConstruct>();
                        collections.Add(category, current);
                    }
                }
                else if (current != null)
                {
                    current.Add(new HolidayGUIConstruct(line));
                }
            }

            return collections;
        }

        /// <summary>
        /// Writes the categories and their holidays back into the holiday list form.
        /// </summary>
        public static string GenerateFlatHolidays(Dictionary<string, List<HolidayGUIConstruct>> holidayCollections)
        {
            StringBuilder builder = new StringBuilder();

            foreach (KeyValuePair<string, List<HolidayGUIConstruct>> category in holidayCollections)
            {
                builder.Append('[').Append(category.Key).Append(']').Append("\r\n");
                foreach (HolidayGUIConstruct holiday in category.Value)
                {
                    builder.AppendFormat(CultureInfo.InvariantCulture, "{0},{1},{2}\r\n", holiday.Name, holiday.Date.ToString(DateFormat, CultureInfo.InvariantCulture), holiday.CalendarCode);
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// The category names of the holiday list, in their order.
        /// </summary>
        public static List<string> GenerateHolidayCategories(string defaultHolidays)
        {
            List<string> categories = new List<string>();

            foreach (string line in SplitLines(defaultHolidays))
            {
                string category = GetCategoryName(line);
                if (category != null && !categories.Contains(category))
                    categories.Add(category);
            }

            return categories;
        }

        /// <summary>
        /// The text that lists an exclusion period, for example "Every Saturday, Sunday",
        /// "The last Friday of March, June" or "On 24/12/2024 from 12:00 to 23:59". Day and month
        /// names follow the current culture.
        /// </summary>
        public static string GenerateDescriptionExcludeScheduleText(ExclusionPeriod exclusion)
        {
            string text;

            switch (exclusion.ScheduleType)
            {
                case ScheduleType.Specific:
                    // A Specific period with no day is a time range on every day; a day that is
                    // no date is an expression, shown as it is.
                    if (!string.IsNullOrEmpty(exclusion.Day))
                    {
                        DateTime? day = GetExclusionDay(exclusion.Day);
                        text = string.Format("On {0}", day.HasValue ? day.Value.ToString("d", CultureInfo.CurrentCulture) : exclusion.Day);
                    }
                    else
                        text = "Every day";
                    break;

                case ScheduleType.Weekly:
                    text = string.Format("Every {0}", string.Join(", ", exclusion.Weeks.Select(GetDayName)));
                    break;

                case ScheduleType.Monthly:
                    text = string.Format("{0} of {1}", GetMonthlyDay(exclusion), string.Join(", ", exclusion.Months.Select(GetMonthName)));
                    break;

                case ScheduleType.Holidays:
                    text = string.Format("Holidays ({0})", exclusion.HolidayCountry);
                    break;

                default:
                    text = string.Empty;
                    break;
            }

            if (!string.IsNullOrEmpty(exclusion.StartTime) || !string.IsNullOrEmpty(exclusion.EndTime))
            {
                text = string.Format("{0} from {1} to {2}", text, GetTimeText(exclusion.StartTime, "00:00:00"), GetTimeText(exclusion.EndTime, "23:59:59"));
            }

            return text;
        }

        /// <summary>
        /// The date of an exclusion's Day, or null when the Day is an expression (text that is no
        /// date as StringManager writes one).
        /// </summary>
        public static DateTime? GetExclusionDay(string day)
        {
            try
            {
                return StringManager.ConvertStringToDateTime(day);
            }
            catch (FormatException)
            {
                return null;
            }
        }

        private static string GetMonthlyDay(ExclusionPeriod exclusion)
        {
            bool isLast = string.Equals(exclusion.Frequency, "last", StringComparison.OrdinalIgnoreCase);

            switch (exclusion.Scalar)
            {
                case MonthlyScheduleDay.Day:
                    return isLast ? "The last day" : string.Format("Day {0}", exclusion.Frequency);

                case MonthlyScheduleDay.WeekDay:
                    return isLast ? "The last work day" : string.Format("Work day {0}", exclusion.Frequency);

                default:
                    // The other values name a weekday, with Frequency first, second ... or last.
                    return string.Format("The {0} {1}", exclusion.Frequency, GetDayName(exclusion.Scalar.ToString()));
            }
        }

        /// <summary>
        /// "monday" (any case) becomes the current culture's name of that day; other text stays.
        /// </summary>
        private static string GetDayName(string day)
        {
            DayOfWeek dayOfWeek;
            if (Enum.TryParse(day, true, out dayOfWeek) && Enum.IsDefined(typeof(DayOfWeek), dayOfWeek))
                return CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(dayOfWeek);

            return day;
        }

        /// <summary>
        /// "january" (any case) becomes the current culture's name of that month; other text stays.
        /// </summary>
        private static string GetMonthName(string month)
        {
            string[] englishNames = CultureInfo.InvariantCulture.DateTimeFormat.MonthNames;
            for (int i = 0; i < 12; i++)
            {
                if (string.Equals(englishNames[i], month, StringComparison.OrdinalIgnoreCase))
                    return CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(i + 1);
            }

            return month;
        }

        /// <summary>
        /// A stored time shows as the current culture's short time; an empty one as the given
        /// default, and one that is no time (an expression) as it is.
        /// </summary>
        private static string GetTimeText(string time, string defaultTime)
        {
            TimeSpan span;
            if (TimeSpan.TryParse(string.IsNullOrEmpty(time) ? defaultTime : time, CultureInfo.InvariantCulture, out span))
                return DateTime.Today.Add(span).ToString("t", CultureInfo.CurrentCulture);

            return time;
        }

        private static IEnumerable<string> SplitLines(string text)
        {
            if (string.IsNullOrEmpty(text))
                return Enumerable.Empty<string>();

            return text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(l => l.Trim()).Where(l => l.Length > 0);
        }

        /// <summary>
        /// The name in a "[name]" line, or null for any other line.
        /// </summary>
        private static string GetCategoryName(string line)
        {
            if (line.Length >= 2 && line[0] == '[' && line[line.Length - 1] == ']')
                return line.Substring(1, line.Length - 2).Trim();

            return null;
        }
    }
}
