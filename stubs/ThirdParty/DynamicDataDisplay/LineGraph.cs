// Stand-in for DynamicDataDisplay's LineGraph: the line through the points of a data source,
// drawn in the plot area of the TimeChartPlotter that holds it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay.DataSources;

namespace Microsoft.Research.DynamicDataDisplay
{
    /// <summary>
    /// Setting the data source, the data changing or setting Stroke makes the enclosing
    /// TimeChartPlotter refit its shown area and redraw. OnRender sorts the points by X and scales
    /// them from the plotter's Visible area onto the graph's own size, with higher values drawn
    /// higher. With no plotter above it, no stroke or fewer than two points, nothing is drawn.
    /// </summary>
    public class LineGraph : FrameworkElement
    {
        private IPointDataSource m_DataSource;
        private Brush m_Stroke = Brushes.Blue;
        private double m_StrokeThickness = 1;

        internal IPointDataSource DataSource
        {
            get { return m_DataSource; }
            set
            {
                if (m_DataSource != null)
                    m_DataSource.DataChanged -= DataSource_DataChanged;
                m_DataSource = value;
                if (m_DataSource != null)
                    m_DataSource.DataChanged += DataSource_DataChanged;
                DataSource_DataChanged(this, EventArgs.Empty);
            }
        }

        public Brush Stroke
        {
            get { return m_Stroke; }
            set
            {
                m_Stroke = value;
                InvalidateVisual();
                Refresh();
            }
        }

        internal double StrokeThickness
        {
            get { return m_StrokeThickness; }
            set
            {
                m_StrokeThickness = value;
                InvalidateVisual();
            }
        }

        internal IEnumerable<Point> Points()
        {
            return m_DataSource == null ? Enumerable.Empty<Point>() : m_DataSource.GetPoints();
        }

        /// <summary>
        /// The plotter whose plot area holds the graph.
        /// </summary>
        private TimeChartPlotter Plotter
        {
            get
            {
                DependencyObject parent = VisualTreeHelper.GetParent(this);
                while (parent != null && !(parent is TimeChartPlotter))
                    parent = VisualTreeHelper.GetParent(parent);
                return (TimeChartPlotter)parent;
            }
        }

        private void DataSource_DataChanged(object sender, EventArgs e)
        {
            Refresh();
        }

        private void Refresh()
        {
            TimeChartPlotter plotter = Plotter;
            if (plotter != null)
                plotter.Refresh();
        }

        protected override void OnRender(DrawingContext dc)
        {
            TimeChartPlotter plotter = Plotter;
            if (plotter == null || m_Stroke == null)
                return;

            Rect visible = plotter.Visible;
            double width = ActualWidth;
            double height = ActualHeight;
            List<Point> points = Points().OrderBy(p => p.X).ToList();
            if (points.Count < 2 || visible.Width <= 0 || visible.Height <= 0 || width <= 0 || height <= 0)
                return;

            StreamGeometry line = new StreamGeometry();
            using (StreamGeometryContext context = line.Open())
            {
                for (int i = 0; i < points.Count; i++)
                {
                    Point at = new Point(
                        (points[i].X - visible.Left) / visible.Width * width,
                        height - (points[i].Y - visible.Top) / visible.Height * height);
                    if (i == 0)
                        context.BeginFigure(at, false, false);
                    else
                        context.LineTo(at, true, true);
                }
            }
            line.Freeze();

            dc.DrawGeometry(null, new Pen(m_Stroke, m_StrokeThickness) { LineJoin = PenLineJoin.Round }, line);
        }
    }
}
