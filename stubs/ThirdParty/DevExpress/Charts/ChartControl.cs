// Stand-in for DevExpress.Xpf.Charts.ChartControl: shows its diagram (whose series draw the rows of
// DataSource as bars) with its legend, when it has one, on the right.
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

namespace DevExpress.Xpf.Charts
{
    [ContentProperty("Diagram")]
    public class ChartControl : FrameworkElement
    {
        public static readonly DependencyProperty DataSourceProperty =
            DependencyProperty.Register("DataSource", typeof(IEnumerable), typeof(ChartControl),
                new PropertyMetadata(null, OnDataSourceChanged));

        private XYDiagram2D diagram;
        private Legend legend;

        public IEnumerable DataSource
        {
            get { return (IEnumerable)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        public XYDiagram2D Diagram
        {
            get
            {
                return diagram;
            }
            set
            {
                if (diagram != null)
                {
                    diagram.Chart = null;
                    RemoveChild(diagram);
                }
                diagram = value;
                if (diagram != null)
                {
                    AddChild(diagram);
                    diagram.Chart = this;
                }
                OnSeriesChanged();
            }
        }

        public Legend Legend
        {
            get
            {
                return legend;
            }
            set
            {
                if (legend != null)
                {
                    legend.Chart = null;
                    RemoveChild(legend);
                }
                legend = value;
                if (legend != null)
                {
                    AddChild(legend);
                    legend.Chart = this;
                }
                InvalidateMeasure();
            }
        }

        protected override int VisualChildrenCount
        {
            get { return Children.Count; }
        }

        protected override IEnumerator LogicalChildren
        {
            get { return Children.GetEnumerator(); }
        }

        private List<FrameworkElement> Children
        {
            get
            {
                List<FrameworkElement> children = new List<FrameworkElement>();
                if (diagram != null)
                {
                    children.Add(diagram);
                }
                if (legend != null)
                {
                    children.Add(legend);
                }
                return children;
            }
        }

        protected override Visual GetVisualChild(int index)
        {
            return Children[index];
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            Size legendSize = new Size();
            if (legend != null)
            {
                legend.Measure(availableSize);
                legendSize = legend.DesiredSize;
            }
            if (diagram != null)
            {
                diagram.Measure(new Size(System.Math.Max(0, availableSize.Width - legendSize.Width), availableSize.Height));
            }
            return legendSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            double legendWidth = legend == null ? 0 : System.Math.Min(finalSize.Width, legend.DesiredSize.Width);
            if (diagram != null)
            {
                diagram.Arrange(new Rect(0, 0, finalSize.Width - legendWidth, finalSize.Height));
            }
            if (legend != null)
            {
                // The legend is always placed at the top right of the chart here. DevExpress's
                // Legend instead has HorizontalPosition and VerticalPosition properties that
                // choose where it goes.
                legend.Arrange(new Rect(finalSize.Width - legendWidth, 0, legendWidth, System.Math.Min(finalSize.Height, legend.DesiredSize.Height)));
            }
            return finalSize;
        }

        /// <summary>
        /// Redraws after the series, their names or their data changed.
        /// </summary>
        internal void OnSeriesChanged()
        {
            if (diagram != null)
            {
                diagram.InvalidateVisual();
            }
            if (legend != null)
            {
                legend.InvalidateMeasure();
                legend.InvalidateVisual();
            }
        }

        /// <summary>
        /// Follows the changes of a data source that reports them.
        /// </summary>
        internal static void WatchSource(object oldSource, object newSource, NotifyCollectionChangedEventHandler handler)
        {
            INotifyCollectionChanged oldCollection = oldSource as INotifyCollectionChanged;
            if (oldCollection != null)
            {
                oldCollection.CollectionChanged -= handler;
            }
            INotifyCollectionChanged newCollection = newSource as INotifyCollectionChanged;
            if (newCollection != null)
            {
                newCollection.CollectionChanged += handler;
            }
        }

        private void AddChild(FrameworkElement child)
        {
            AddLogicalChild(child);
            AddVisualChild(child);
            InvalidateMeasure();
        }

        private void RemoveChild(FrameworkElement child)
        {
            RemoveVisualChild(child);
            RemoveLogicalChild(child);
            InvalidateMeasure();
        }

        private void DataSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnSeriesChanged();
        }

        private static void OnDataSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ChartControl chart = (ChartControl)d;
            WatchSource(e.OldValue, e.NewValue, chart.DataSource_CollectionChanged);
            chart.OnSeriesChanged();
        }
    }
}
