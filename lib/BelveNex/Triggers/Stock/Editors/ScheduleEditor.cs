namespace BelveNex.Triggers.Stock.UI.Editors
{
    /// <summary>
    /// The editor of the schedule trigger.
    /// </summary>
    public class ScheduleEditor : TriggerEditor
    {
        /// <summary>
        /// The server's default holiday list, from which a schedule can exclude holidays. Empty
        /// until SetHolidayContent.
        /// </summary>
        public string HolidayContent { get; private set; } = string.Empty;

        public void SetHolidayContent(string holidays)
        {
            HolidayContent = holidays ?? string.Empty;
        }
    }
}
