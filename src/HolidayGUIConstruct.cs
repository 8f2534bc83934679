/*
 * Bindable holiday entry built by parsing one comma-separated line of name, date and optional
 * calendar code, with each setter raising PropertyChanged.
 */
using System;
using System.ComponentModel;

namespace BelveNex.SMC.GUI
{
    public class HolidayGUIConstruct : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private string _name;
        private DateTime _date;
        private int _calendarCode;

        /// <summary>
        /// Holiday ID
        /// </summary>
        public string ID { get; private set; }

        public string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged("Name"); }
        }

        public DateTime Date
        {
            get { return _date; }
            set { _date = value; OnPropertyChanged("Date"); }
        }

        public int CalendarCode 
        {
            get { return _calendarCode; }
            set { _calendarCode = value; OnPropertyChanged("CalendarCode"); }
        }


        /// <summary>
        /// Fields are filled by field count. Three or more fields give the name, the parsed date
        /// and the calendar code, so "Spring Day,&lt;date&gt;,2" yields code 2. Two fields give the
        /// name and date with code 0. One field gives only the name, with DateTime.MinValue as the
        /// date. Fields past the third are ignored.
        /// </summary>
        public HolidayGUIConstruct(string entry)
        {
            // A fresh GUID is made on every construction, so two holidays parsed from identical
            // text still get distinct IDs.
            ID = Guid.NewGuid().ToString();
            string[] array = entry.Split(',');
            if (array.Length > 2)
            {
                this._name = array[0];
                // Parsed outside the try, so a non-numeric code throws FormatException out of the
                // constructor, unlike a bad date.
                this._calendarCode = int.Parse(array[2]);
                try
                {
                    this._date = DateTime.Parse(array[1]);
                }
                catch
                {
                    // A date that cannot be parsed falls back to a fixed default instead of
                    // failing.
                    this._date = new DateTime(2000, 1, 1);
                }
            }
            else if (array.Length > 1)
            {
                this._name = array[0];
                this._calendarCode = 0;
                try
                {
                    this._date = DateTime.Parse(array[1]);
                }
                catch
                {
                    this._date = new DateTime(2000, 1, 1);
                }
            }
            else if (array.Length > 0)
            {
                this._name = array[0];
                this._date = DateTime.MinValue;
                this._calendarCode = 0;
            }
            else
            {
                this._name = string.Empty;
                this._date = new DateTime(2000, 1, 1);
                this._calendarCode = 0;
            }
        }

        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
