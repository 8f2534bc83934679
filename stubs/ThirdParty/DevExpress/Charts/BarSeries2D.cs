// Stand-in for DevExpress.Xpf.Charts' 2D bar series: each names the members of its data rows that
// give a bar's argument and value; its diagram draws the bars. Side-by-side series stand next to
// each other per argument; full-stacked series share one bar per argument, split by their shares.
// A series' Model takes one of Bar2DModel's predefined kinds, which the diagram draws each its own
// way; LabelPosition places a side-by-side bar's label.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Windows;

namespace DevExpress.Xpf.Charts
{
    public abstract class BarSeries2D : FrameworkElement
    {
        public static readonly DependencyProperty DisplayNameProperty =
            DependencyProperty.Register("DisplayName", typeof(string), typeof(BarSeries2D),
                new PropertyMetadata(null, OnSeriesPropertyChanged));

        public static readonly DependencyProperty ArgumentDataMemberProperty =
            DependencyProperty.Register("ArgumentDataMember", typeof(string), typeof(BarSeries2D),
                new PropertyMetadata(null, OnSeriesPropertyChanged));

        public static readonly DependencyProperty ValueDataMemberProperty =
            DependencyProperty.Register("ValueDataMember", typeof(string), typeof(BarSeries2D),
                new PropertyMetadata(null, OnSeriesPropertyChanged));

        public static readonly DependencyProperty LabelsVisibilityProperty =
            DependencyProperty.Register("LabelsVisibility", typeof(bool), typeof(BarSeries2D),
                new PropertyMetadata(false, OnSeriesPropertyChanged));

        public static readonly DependencyProperty LabelPositionProperty =
            DependencyProperty.Register("LabelPosition", typeof(Bar2DLabelPosition), typeof(BarSeries2D),
                new PropertyMetadata(Bar2DLabelPosition.Outside, OnSeriesPropertyChanged));

        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.Register("Model", typeof(Bar2DKind), typeof(BarSeries2D),
                new PropertyMetadata(null, OnSeriesPropertyChanged));

        public static readonly DependencyProperty DataSourceProperty =
            DependencyProperty.Register("DataSource", typeof(IEnumerable), typeof(BarSeries2D),
                new PropertyMetadata(null, OnDataSourceChanged));

        public string DisplayName
        {
            get { return (string)GetValue(DisplayNameProperty); }
            set { SetValue(DisplayNameProperty, value); }
        }

        public string ArgumentDataMember
        {
            get { return (string)GetValue(ArgumentDataMemberProperty); }
            set { SetValue(ArgumentDataMemberProperty, value); }
        }

        public string ValueDataMember
        {
            get { return (string)GetValue(ValueDataMemberProperty); }
            set { SetValue(ValueDataMemberProperty, value); }
        }

        /// <summary>
        /// Whether each bar is labelled with its value (its share, for a full-stacked series).
        /// </summary>
        public bool LabelsVisibility
        {
            get { return (bool)GetValue(LabelsVisibilityProperty); }
            set { SetValue(LabelsVisibilityProperty, value); }
        }

        public Bar2DLabelPosition LabelPosition
        {
            get { return (Bar2DLabelPosition)GetValue(LabelPositionProperty); }
            set { SetValue(LabelPositionProperty, value); }
        }

        /// <summary>
        /// How the bars look; none draws them as the Simple kind does.
        /// </summary>
        public Bar2DKind Model
        {
            get { return (Bar2DKind)GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }

        /// <summary>
        /// The rows of this series; when unset, the chart's DataSource.
        /// </summary>
        public IEnumerable DataSource
        {
            get { return (IEnumerable)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        internal XYDiagram2D Diagram { get; set; }

        /// <summary>
        /// The series' values by argument, in the order the arguments first appear; values of
        /// rows with the same argument add up.
        /// </summary>
        internal List<KeyValuePair<string, double>> GetPoints()
        {
            List<KeyValuePair<string, double>> points = new List<KeyValuePair<string, double>>();
            IEnumerable source = DataSource;
            if (source == null && Diagram != null && Diagram.Chart != null)
            {
                source = Diagram.Chart.DataSource;
            }
            if (source == null)
            {
                return points;
            }

            foreach (object row in source)
            {
                object argument = ReadMember(row, ArgumentDataMember);
                object value = ReadMember(row, ValueDataMember);
                if (!(value is IConvertible))
                {
                    continue;
                }
                string name = Convert.ToString(argument, CultureInfo.CurrentCulture) ?? string.Empty;
                double number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                int index = points.FindIndex(p => p.Key == name);
                if (index < 0)
                {
                    points.Add(new KeyValuePair<string, double>(name, number));
                }
                else
                {
                    points[index] = new KeyValuePair<string, double>(name, points[index].Value + number);
                }
            }
            return points;
        }

        private static object ReadMember(object row, string member)
        {
            if (row == null || string.IsNullOrEmpty(member))
            {
                return null;
            }
            PropertyDescriptor property = TypeDescriptor.GetProperties(row).Find(member, false);
            return property == null ? null : property.GetValue(row);
        }

        private void DataSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Refresh();
        }

        private void Refresh()
        {
            if (Diagram != null && Diagram.Chart != null)
            {
                Diagram.Chart.OnSeriesChanged();
            }
            else if (Diagram != null)
            {
                Diagram.InvalidateVisual();
            }
        }

        private static void OnSeriesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((BarSeries2D)d).Refresh();
        }

        private static void OnDataSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BarSeries2D series = (BarSeries2D)d;
            ChartControl.WatchSource(e.OldValue, e.NewValue, series.DataSource_CollectionChanged);
            series.Refresh();
        }
    }

    /// <summary>
    /// Bars standing next to those of the diagram's other side-by-side series.
    /// </summary>
    public class BarSideBySideSeries2D : BarSeries2D
    {
    }

    /// <summary>
    /// Segments of one bar per argument that the full-stacked series split by their shares of the
    /// argument's total, so every bar reaches 100%.
    /// </summary>
    public class BarFullStackedSeries2D : BarSeries2D
    {
    }
}
