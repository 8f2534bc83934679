using System;
using System.Windows;
using System.Windows.Controls;

namespace BelveNex.Triggers.Stock.UI.Editors
{
    /// <summary>
    /// The editor of the schedule trigger. Its holiday category is picked from the server's
    /// holiday list, and a Holidays schedule takes that category's dates as its days.
    /// </summary>
    public class ScheduleEditor : TriggerEditor
    {
        /// <summary>
        /// The server's default holiday list, from which a schedule picks its holidays. Empty
        /// until SetHolidayContent.
        /// </summary>
        public string HolidayContent { get; private set; } = string.Empty;

        /// <summary>
        /// May come before or after Load: the category list follows the holiday list either way.
        /// </summary>
        public void SetHolidayContent(string holidays)
        {
            HolidayContent = holidays ?? string.Empty;

            ComboBox categories = GetField("HolidayCountry") as ComboBox;
            if (categories != null)
            {
                string category = categories.Text;
                categories.ItemsSource = HolidayCalendar.GetCategories(HolidayContent);
                categories.Text = category;
            }
        }

        public override TriggerBinder CreateBinder()
        {
            TriggerBinder binder = base.CreateBinder();
            binder.TakeHolidayDates(HolidayContent);
            return binder;
        }

        protected override FrameworkElement CreateField(string name, Type type, object value)
        {
            if (name == "HolidayCountry")
            {
                return new ComboBox { IsEditable = true, ItemsSource = HolidayCalendar.GetCategories(HolidayContent), Text = value as string ?? string.Empty };
            }

            return base.CreateField(name, type, value);
        }
    }
}
