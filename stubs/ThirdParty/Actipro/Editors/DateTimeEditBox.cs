// Stand-in for Actipro Editors' DateTimeEditBox: a text box holding a nullable DateTime, shown in
// its Format, capped at Maximum, raising ValueChanged whenever the value changes.
using System;
using System.Globalization;
using System.Windows;
using ActiproSoftware.Windows.Controls.Editors.Primitives;

namespace ActiproSoftware.Windows.Controls.Editors
{
    public class DateTimeEditBox : EditBoxBase
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(DateTime?), typeof(DateTimeEditBox),
                new PropertyMetadata(null, OnValueChanged, CoerceValue));

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(DateTime?), typeof(DateTimeEditBox),
                new PropertyMetadata(null, (d, e) => d.CoerceValue(ValueProperty)));

        public static readonly RoutedEvent ValueChangedEvent =
            EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble,
                typeof(EventHandler<PropertyChangedRoutedEventArgs<DateTime?>>), typeof(DateTimeEditBox));

        public event EventHandler<PropertyChangedRoutedEventArgs<DateTime?>> ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        /// <summary>
        /// The date and time; null when the box is empty.
        /// </summary>
        public DateTime? Value
        {
            get { return (DateTime?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// The latest value the box takes; a later one is lowered to it. Null for no limit.
        /// </summary>
        public DateTime? Maximum
        {
            get { return (DateTime?)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        private string ShownFormat
        {
            get { return string.IsNullOrEmpty(Format) ? "g" : Format; }
        }

        private static object CoerceValue(DependencyObject d, object baseValue)
        {
            DateTime? value = (DateTime?)baseValue;
            DateTime? maximum = ((DateTimeEditBox)d).Maximum;
            if (value.HasValue && maximum.HasValue && value.Value > maximum.Value)
                return maximum;

            return value;
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DateTimeEditBox box = (DateTimeEditBox)d;
            box.RefreshText();
            box.RaiseEvent(new PropertyChangedRoutedEventArgs<DateTime?>(ValueChangedEvent,
                (DateTime?)e.OldValue, (DateTime?)e.NewValue));
        }

        protected override string FormatValue()
        {
            DateTime? value = Value;
            if (!value.HasValue)
                return string.Empty;

            return value.Value.ToString(ShownFormat, CultureInfo.CurrentCulture);
        }

        protected override bool TryCommitText(string text)
        {
            if (text.Length == 0)
            {
                Value = null;
                return true;
            }

            DateTime parsed;
            if (!DateTime.TryParseExact(text, ShownFormat, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out parsed)
                && !DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out parsed))
            {
                return false;
            }

            // A time-only format edits the time of the day the box already holds.
            if (ShownFormat == "T" || ShownFormat == "t")
                parsed = (Value ?? DateTime.Today).Date + parsed.TimeOfDay;

            Value = parsed;
            return true;
        }
    }
}
