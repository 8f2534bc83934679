// Stand-in for DynamicDataDisplay's TimeChartPlotter: a chart that draws its line graphs in a
// plot area, under a value axis on the left and a date-time axis at the bottom. The X of a point
// is turned into a time by the mapping SetHorizontalAxisMapping sets; the area shown fits the
// data of all graphs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.ViewportRestrictions;

namespace Microsoft.Research.DynamicDataDisplay
{
    public class TimeChartPlotter : FrameworkElement
    {
        private readonly Grid m_Root = new Grid();
        private readonly PlotArea m_PlotArea;
        private readonly StackPanel m_Legend = new StackPanel()
        {
            Background = new SolidColorBrush(Color.FromArgb(220, 255, 255, 255)),
            HorizontalAlignment = HorizontalAlignment.Right,
            VerticalAlignment = VerticalAlignment.Top,
            Margin = new Thickness(6),
        };
        private readonly ValueAxis m_VerticalAxis;
        private readonly HorizontalDateTimeAxis m_HorizontalAxis;
        private readonly DataBoundsRestriction m_Restriction = new DataBoundsRestriction();

        private double m_MappedX1;
        private double m_MappedX2 = 1;
        private DateTime m_MappedTime1 = DateTime.Today;
        private DateTime m_MappedTime2 = DateTime.Today.AddSeconds(1);
        private bool m_LegendVisible = true;

        public TimeChartPlotter()
        {
            m_PlotArea = new PlotArea(this) { Background = Brushes.White, ClipToBounds = true };
            m_VerticalAxis = new ValueAxis(this);
            m_HorizontalAxis = new HorizontalDateTimeAxis() { Content = new DateTimeAxisControl(this) };

            m_Root.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            m_Root.ColumnDefinitions.Add(new ColumnDefinition());
            m_Root.RowDefinitions.Add(new RowDefinition());
            m_Root.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

            Border plotBorder = new Border()
            {
                BorderBrush = Brushes.Gray,
                BorderThickness = new Thickness(1),
                Child = m_PlotArea,
            };
            Grid.SetColumn(plotBorder, 1);
            Grid.SetColumn(m_HorizontalAxis, 1);
            Grid.SetRow(m_HorizontalAxis, 1);

            m_Root.Children.Add(m_VerticalAxis);
            m_Root.Children.Add(plotBorder);
            m_Root.Children.Add(m_HorizontalAxis);

            Grid overlay = new Grid();
            Grid.SetColumn(overlay, 1);
            overlay.Children.Add(m_Legend);
            m_Root.Children.Add(overlay);

            AddVisualChild(m_Root);
            Visible = m_Restriction.Apply(new Rect(m_MappedX1, 0, m_MappedX2 - m_MappedX1, 0));
        }

        /// <summary>
        /// The graphs the plotter draws; AddLineGraph adds to the end.
        /// </summary>
        public UIElementCollection Children
        {
            get { return m_PlotArea.Children; }
        }

        public ContentControl HorizontalAxis
        {
            get { return m_HorizontalAxis; }
        }

        /// <summary>
        /// Whether a legend lists the line graphs in the corner of the plot area.
        /// </summary>
        public bool LegendVisible
        {
            get { return m_LegendVisible; }
            set
            {
                m_LegendVisible = value;
                RefreshLegend();
            }
        }

        /// <summary>
        /// The area of data shown: Left to Right along X, Top (lowest value) to Bottom (highest
        /// value) along Y.
        /// </summary>
        internal Rect Visible { get; private set; }

        /// <summary>
        /// Makes X = x1 read as time1 and X = x2 as time2 on the horizontal axis, and every other
        /// X in proportion.
        /// </summary>
        public void SetHorizontalAxisMapping(double x1, DateTime time1, double x2, DateTime time2)
        {
            if (x1 == x2)
                throw new ArgumentException("The two X values must differ.");

            m_MappedX1 = x1;
            m_MappedTime1 = time1;
            m_MappedX2 = x2;
            m_MappedTime2 = time2;
            Refresh();
        }

        internal DateTime ToTime(double x)
        {
            double ticks = (m_MappedTime2 - m_MappedTime1).Ticks * (x - m_MappedX1) / (m_MappedX2 - m_MappedX1);
            ticks = Math.Max(DateTime.MinValue.Ticks - m_MappedTime1.Ticks, Math.Min(DateTime.MaxValue.Ticks - m_MappedTime1.Ticks, ticks));
            return m_MappedTime1.AddTicks((long)ticks);
        }

        /// <summary>
        /// Fits the area shown to the data of all graphs and draws everything again.
        /// </summary>
        internal void Refresh()
        {
            List<Point> points = Children.OfType<LineGraph>().SelectMany(graph => graph.Points()).ToList();
            Rect bounds = points.Count == 0
                ? new Rect(m_MappedX1, 0, Math.Abs(m_MappedX2 - m_MappedX1), 0)
                : new Rect(
                    new Point(points.Min(p => p.X), points.Min(p => p.Y)),
                    new Point(points.Max(p => p.X), points.Max(p => p.Y)));
            Visible = m_Restriction.Apply(bounds);

            foreach (UIElement child in Children)
                child.InvalidateVisual();
            m_VerticalAxis.InvalidateMeasure();
            m_VerticalAxis.InvalidateVisual();
            ((DateTimeAxisControl)m_HorizontalAxis.Content).InvalidateVisual();
            RefreshLegend();
        }

        private void RefreshLegend()
        {
            m_Legend.Children.Clear();
            List<LineGraph> graphs = Children.OfType<LineGraph>().ToList();
            m_Legend.Visibility = m_LegendVisible && graphs.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
            if (m_Legend.Visibility != Visibility.Visible)
                return;

            for (int i = 0; i < graphs.Count; i++)
            {
                StackPanel row = new StackPanel() { Orientation = Orientation.Horizontal, Margin = new Thickness(4, 2, 4, 2) };
                row.Children.Add(new Border()
                {
                    Width = 16,
                    Height = 3,
                    Background = graphs[i].Stroke,
                    Margin = new Thickness(0, 0, 4, 0),
                    VerticalAlignment = VerticalAlignment.Center,
                });
                row.Children.Add(new TextBlock() { Text = "Series " + (i + 1).ToString(CultureInfo.CurrentCulture) });
                m_Legend.Children.Add(row);
            }
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            if (index != 0)
                throw new ArgumentOutOfRangeException("index");
            return m_Root;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            m_Root.Measure(availableSize);
            // Takes all the room it is given, or a default size where the room is unbounded.
            return new Size(
                double.IsInfinity(availableSize.Width) ? 300 : availableSize.Width,
                double.IsInfinity(availableSize.Height) ? 150 : availableSize.Height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            m_Root.Arrange(new Rect(finalSize));
            return finalSize;
        }

        /// <summary>
        /// The area the graphs are drawn in; fits the area shown to them as they come and go.
        /// </summary>
        private class PlotArea : Grid
        {
            private readonly TimeChartPlotter m_Plotter;

            public PlotArea(TimeChartPlotter plotter)
            {
                m_Plotter = plotter;
            }

            protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
            {
                base.OnVisualChildrenChanged(visualAdded, visualRemoved);
                m_Plotter.Refresh();
            }
        }

        /// <summary>
        /// The value axis: labels at round values of the area shown, beside the plot area.
        /// </summary>
        private class ValueAxis : FrameworkElement
        {
            private const double LabelSpacing = 30;
            private readonly TimeChartPlotter m_Plotter;

            public ValueAxis(TimeChartPlotter plotter)
            {
                m_Plotter = plotter;
                // The bottom row holds the time axis; the labels stop above it.
                Margin = new Thickness(0, 0, 4, 0);
            }

            protected override Size MeasureOverride(Size availableSize)
            {
                double width = Labels(200).Select(label => Text(label.Item2).Width).DefaultIfEmpty(0).Max();
                return new Size(width, 0);
            }

            protected override void OnRender(DrawingContext dc)
            {
                Rect visible = m_Plotter.Visible;
                double height = ActualHeight;
                if (height <= 0 || visible.Height <= 0)
                    return;

                foreach (Tuple<double, string> label in Labels(height))
                {
                    FormattedText text = Text(label.Item2);
                    double y = height - (label.Item1 - visible.Top) / visible.Height * height;
                    dc.DrawText(text, new Point(ActualWidth - text.Width, y - text.Height / 2));
                }
            }

            private IEnumerable<Tuple<double, string>> Labels(double height)
            {
                Rect visible = m_Plotter.Visible;
                if (visible.Height <= 0)
                    yield break;

                double step = RoundStep(visible.Height / Math.Max(1, height / LabelSpacing));
                for (double value = Math.Ceiling(visible.Top / step) * step; value <= visible.Bottom; value += step)
                    yield return Tuple.Create(value, value.ToString("G6", CultureInfo.CurrentCulture));
            }

            /// <summary>
            /// The smallest of 1, 2 or 5 times a power of ten that is at least the given step.
            /// </summary>
            private static double RoundStep(double step)
            {
                double power = Math.Pow(10, Math.Floor(Math.Log10(step)));
                foreach (double factor in new[] { 1d, 2d, 5d, 10d })
                {
                    if (factor * power >= step)
                        return factor * power;
                }
                return 10 * power;
            }

            private FormattedText Text(string text)
            {
                return new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                    new Typeface("Segoe UI"), 11, Brushes.Black, VisualTreeHelper.GetDpi(this).PixelsPerDip);
            }
        }
    }
}
