// Stand-in for DynamicDataDisplay's date-time axis (Microsoft.Research.DynamicDataDisplay.Charts):
// the horizontal axis of a TimeChartPlotter, its control that draws the times along the axis,
// and the label provider of its larger ("mayor") labels, one a day, framed in TimelineBorder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay.DataSources;

namespace Microsoft.Research.DynamicDataDisplay.Charts
{
    /// <summary>
    /// The horizontal axis of a TimeChartPlotter; its Content is the DateTimeAxisControl.
    /// </summary>
    public class HorizontalDateTimeAxis : ContentControl
    {
    }

    /// <summary>
    /// Draws, along the plotter's plot area, a tick and a time at round times, and under them the
    /// mayor labels.
    /// </summary>
    public class DateTimeAxisControl : FrameworkElement
    {
        private const double RowHeight = 18;
        private const double LabelSpacing = 80;

        private static readonly TimeSpan[] Steps =
        {
            TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(2), TimeSpan.FromSeconds(5),
            TimeSpan.FromSeconds(10), TimeSpan.FromSeconds(15), TimeSpan.FromSeconds(30),
            TimeSpan.FromMinutes(1), TimeSpan.FromMinutes(2), TimeSpan.FromMinutes(5),
            TimeSpan.FromMinutes(10), TimeSpan.FromMinutes(15), TimeSpan.FromMinutes(30),
            TimeSpan.FromHours(1), TimeSpan.FromHours(2), TimeSpan.FromHours(3),
            TimeSpan.FromHours(6), TimeSpan.FromHours(12), TimeSpan.FromDays(1),
        };

        private readonly TimeChartPlotter m_Plotter;

        internal DateTimeAxisControl(TimeChartPlotter plotter)
        {
            m_Plotter = plotter;
            MayorLabelProvider = new MayorDateTimeLabelProvider();
            MayorLabelProvider.Changed += (sender, e) => InvalidateVisual();
        }

        public MayorDateTimeLabelProvider MayorLabelProvider { get; }

        protected override Size MeasureOverride(Size availableSize)
        {
            return new Size(0, 2 * RowHeight + 2);
        }

        protected override void OnRender(DrawingContext dc)
        {
            Rect visible = m_Plotter.Visible;
            double width = ActualWidth;
            if (width <= 0 || visible.Width <= 0)
                return;

            DateTime from = m_Plotter.ToTime(visible.Left);
            DateTime to = m_Plotter.ToTime(visible.Right);
            if (to <= from)
                return;

            Func<DateTime, double> x = time => (time - from).Ticks / (double)(to - from).Ticks * width;
            Pen tickPen = new Pen(Brushes.Gray, 1);
            dc.DrawLine(tickPen, new Point(0, 0), new Point(width, 0));

            // The smallest step that leaves room between two labels.
            TimeSpan step = Steps[Steps.Length - 1];
            double room = Math.Max(1, width / LabelSpacing);
            foreach (TimeSpan candidate in Steps)
            {
                if ((to - from).Ticks / (double)candidate.Ticks <= room)
                {
                    step = candidate;
                    break;
                }
            }
            string format = step < TimeSpan.FromMinutes(1) ? "T" : step < TimeSpan.FromDays(1) ? "t" : "d";

            DateTime first = new DateTime((from.Ticks + step.Ticks - 1) / step.Ticks * step.Ticks, from.Kind);
            for (DateTime time = first; time <= to; time = time.Add(step))
            {
                double at = x(time);
                dc.DrawLine(tickPen, new Point(at, 0), new Point(at, 4));
                FormattedText text = Text(time.ToString(format, CultureInfo.CurrentCulture));
                dc.DrawText(text, new Point(Math.Max(0, Math.Min(width - text.Width, at - text.Width / 2)), 4));
            }

            Pen border = MayorLabelProvider.TimelineBorder == null ? null : new Pen(MayorLabelProvider.TimelineBorder, 1);
            foreach (MayorDateTimeLabelProvider.Label label in MayorLabelProvider.GetLabels(from, to))
            {
                Rect box = new Rect(new Point(x(label.Start), RowHeight + 1), new Point(x(label.End), 2 * RowHeight + 1));
                dc.DrawRectangle(null, border, box);
                FormattedText text = Text(label.Text);
                if (text.Width < box.Width)
                    dc.DrawText(text, new Point(box.Left + (box.Width - text.Width) / 2, box.Top + (box.Height - text.Height) / 2));
            }
        }

        private FormattedText Text(string text)
        {
            return new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface("Segoe UI"), 11, Brushes.Black, VisualTreeHelper.GetDpi(this).PixelsPerDip);
        }
    }

    /// <summary>
    /// The mayor labels of a date-time axis: one for each day of the time shown, with its date,
    /// framed in TimelineBorder.
    /// </summary>
    public class MayorDateTimeLabelProvider
    {
        private Brush m_TimelineBorder = Brushes.Gray;

        internal event EventHandler Changed;

        public Brush TimelineBorder
        {
            get { return m_TimelineBorder; }
            set
            {
                m_TimelineBorder = value;
                if (Changed != null)
                    Changed(this, EventArgs.Empty);
            }
        }

        internal IEnumerable<Label> GetLabels(DateTime from, DateTime to)
        {
            for (DateTime day = from.Date; day < to; day = day.AddDays(1))
            {
                DateTime start = day < from ? from : day;
                DateTime end = day.AddDays(1) > to ? to : day.AddDays(1);
                yield return new Label(start, end, day.ToString("D", CultureInfo.CurrentCulture));
            }
        }

        internal class Label
        {
            public Label(DateTime start, DateTime end, string text)
            {
                Start = start;
                End = end;
                Text = text;
            }

            public DateTime Start { get; }

            public DateTime End { get; }

            public string Text { get; }
        }
    }

    public static class PlotterExtensions
    {
        /// <summary>
        /// Adds, as the plotter's last child, a line graph of the data source in the colour and
        /// thickness given, and returns it.
        /// </summary>
        public static LineGraph AddLineGraph(this TimeChartPlotter plotter, IPointDataSource dataSource, Color color, double thickness)
        {
            LineGraph graph = new LineGraph()
            {
                DataSource = dataSource,
                Stroke = new SolidColorBrush(color),
                StrokeThickness = thickness,
            };
            plotter.Children.Add(graph);
            return graph;
        }
    }
}
