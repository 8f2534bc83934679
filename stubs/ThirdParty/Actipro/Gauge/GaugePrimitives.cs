// Stand-in for Actipro Gauge's primitives (ActiproSoftware.Windows.Controls.Gauge.Primitives):
// the parts a gauge is described with (scales, tick sets, ticks, pointers), which tell the gauge
// to draw itself again when they change, and the base classes of the gauges, which draw their
// dial in code and lay their Items over it.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ActiproSoftware.Windows.Controls.Gauge.Primitives
{
    /// <summary>
    /// A part of a gauge's description.
    /// </summary>
    public abstract class GaugePart
    {
        internal event EventHandler Changed;

        protected void OnChanged()
        {
            if (Changed != null)
                Changed(this, EventArgs.Empty);
        }

        /// <summary>
        /// Sets a field and reports the change when the value differs.
        /// </summary>
        protected void Set<T>(ref T field, T value)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return;

            field = value;
            OnChanged();
        }
    }

    /// <summary>
    /// The parts of a gauge's description at one level; reports the changes of the list and of
    /// its parts.
    /// </summary>
    public class GaugePartCollection<T> : ObservableCollection<T> where T : GaugePart
    {
        internal event EventHandler Changed;

        protected override void InsertItem(int index, T item)
        {
            item.Changed += Item_Changed;
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, T item)
        {
            this[index].Changed -= Item_Changed;
            item.Changed += Item_Changed;
            base.SetItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Changed -= Item_Changed;
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (T item in this)
                item.Changed -= Item_Changed;
            base.ClearItems();
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(e);
            Item_Changed(this, EventArgs.Empty);
        }

        private void Item_Changed(object sender, EventArgs e)
        {
            if (Changed != null)
                Changed(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// A scale: the tick sets drawn along one arc or bar.
    /// </summary>
    public abstract class ScaleBase<TTickSet> : GaugePart where TTickSet : TickSetBase
    {
        protected ScaleBase()
        {
            TickSets = new GaugePartCollection<TTickSet>();
            TickSets.Changed += (sender, e) => OnChanged();
        }

        public GaugePartCollection<TTickSet> TickSets { get; }
    }

    /// <summary>
    /// A tick mark drawn at every major or every minor value of its tick set.
    /// </summary>
    public abstract class TickMarkBase : GaugePart
    {
        protected TickMarkBase(bool isMajor)
        {
            IsMajor = isMajor;
        }

        internal bool IsMajor { get; }
    }

    /// <summary>
    /// A label drawn at every major value of its tick set.
    /// </summary>
    public abstract class TickLabelBase : GaugePart
    {
    }

    /// <summary>
    /// Something drawn over the ticks of a tick set.
    /// </summary>
    public abstract class PointerBase : GaugePart
    {
    }

    /// <summary>
    /// A pointer that points at a value of its tick set.
    /// </summary>
    public abstract class ValuePointerBase : PointerBase
    {
        private double m_Value;

        public double Value
        {
            get { return m_Value; }
            set { Set(ref m_Value, value); }
        }
    }

    /// <summary>
    /// A range of values from Minimum to Maximum with its major and minor ticks, the tick marks
    /// and labels drawn at them and the pointers drawn over them. An interval of 0 or less has no
    /// ticks.
    /// </summary>
    public abstract class TickSetBase : GaugePart
    {
        // More ticks than this would only draw a solid band.
        private const int MaxTickCount = 1000;

        private double m_Minimum;
        private double m_Maximum = 10;
        private double m_MajorInterval = 1;
        private double m_MinorInterval;

        protected TickSetBase()
        {
            Ticks = new GaugePartCollection<GaugePart>();
            Ticks.Changed += (sender, e) => OnChanged();
            Pointers = new GaugePartCollection<PointerBase>();
            Pointers.Changed += (sender, e) => OnChanged();
        }

        public double Minimum
        {
            get { return m_Minimum; }
            set { Set(ref m_Minimum, value); }
        }

        public double Maximum
        {
            get { return m_Maximum; }
            set { Set(ref m_Maximum, value); }
        }

        public double MajorInterval
        {
            get { return m_MajorInterval; }
            set { Set(ref m_MajorInterval, value); }
        }

        public double MinorInterval
        {
            get { return m_MinorInterval; }
            set { Set(ref m_MinorInterval, value); }
        }

        /// <summary>
        /// The tick marks and tick labels.
        /// </summary>
        public GaugePartCollection<GaugePart> Ticks { get; }

        public GaugePartCollection<PointerBase> Pointers { get; }

        internal bool HasRange
        {
            get { return Maximum > Minimum; }
        }

        /// <summary>
        /// Where a value lies between Minimum (0) and Maximum (1), kept within the range.
        /// </summary>
        internal double Fraction(double value)
        {
            if (!HasRange || double.IsNaN(value))
                return 0;

            return Math.Max(0, Math.Min(1, (value - Minimum) / (Maximum - Minimum)));
        }

        internal List<double> MajorValues()
        {
            return Values(MajorInterval, null);
        }

        /// <summary>
        /// The minor values, less those that are also major values.
        /// </summary>
        internal List<double> MinorValues()
        {
            return Values(MinorInterval, MajorInterval);
        }

        private List<double> Values(double interval, double? skipInterval)
        {
            List<double> values = new List<double>();
            if (!HasRange || interval <= 0 || (Maximum - Minimum) / interval > MaxTickCount)
                return values;

            double epsilon = interval / 1000;
            for (int i = 0; ; i++)
            {
                double value = Minimum + i * interval;
                if (value > Maximum + epsilon)
                    break;

                if (skipInterval.HasValue && skipInterval.Value > 0)
                {
                    double steps = (value - Minimum) / skipInterval.Value;
                    if (Math.Abs(steps - Math.Round(steps)) * skipInterval.Value < epsilon)
                        continue;
                }

                values.Add(value);
            }

            return values;
        }

        internal static string Label(double value)
        {
            return value.ToString("0.##", CultureInfo.CurrentCulture);
        }
    }

    /// <summary>
    /// A gauge: one child, the root grid, filling the space the gauge is given.
    /// </summary>
    public abstract class GaugeBase : FrameworkElement
    {
        protected GaugeBase()
        {
            Root = new Grid();
            AddVisualChild(Root);
        }

        protected Grid Root { get; }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            if (index != 0)
                throw new ArgumentOutOfRangeException("index");
            return Root;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            Root.Measure(availableSize);
            return Root.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            Root.Arrange(new Rect(finalSize));
            return finalSize;
        }
    }

    /// <summary>
    /// A gauge with a dial drawn in code from its scales, and Items laid over the dial.
    /// </summary>
    public abstract class DialGaugeBase : GaugeBase
    {
        private readonly Dial m_Dial;
        private readonly Grid m_Items = new Grid();

        protected DialGaugeBase(Size defaultSize)
        {
            m_Dial = new Dial(this, defaultSize);
            Root.Children.Add(m_Dial);
            Root.Children.Add(m_Items);
        }

        /// <summary>
        /// Elements shown over the dial.
        /// </summary>
        public UIElementCollection Items
        {
            get { return m_Items.Children; }
        }

        /// <summary>
        /// Draws the dial in a box of the given size.
        /// </summary>
        protected abstract void RenderDial(DrawingContext dc, Size size);

        /// <summary>
        /// Draws the dial again when the list of scales or one of its parts changes.
        /// </summary>
        protected void Watch<T>(GaugePartCollection<T> scales) where T : GaugePart
        {
            scales.Changed += (sender, e) => m_Dial.InvalidateVisual();
        }

        protected FormattedText Text(string text, double size, Brush brush)
        {
            return new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface("Segoe UI"), Math.Max(size, 1), brush, VisualTreeHelper.GetDpi(this).PixelsPerDip);
        }

        private class Dial : FrameworkElement
        {
            private readonly DialGaugeBase m_Owner;
            private readonly Size m_DefaultSize;

            public Dial(DialGaugeBase owner, Size defaultSize)
            {
                m_Owner = owner;
                m_DefaultSize = defaultSize;
            }

            protected override Size MeasureOverride(Size availableSize)
            {
                // Takes all the room it is given, or its default size where the room is unbounded.
                return new Size(
                    double.IsInfinity(availableSize.Width) ? m_DefaultSize.Width : availableSize.Width,
                    double.IsInfinity(availableSize.Height) ? m_DefaultSize.Height : availableSize.Height);
            }

            protected override void OnRender(DrawingContext dc)
            {
                if (ActualWidth > 0 && ActualHeight > 0)
                    m_Owner.RenderDial(dc, new Size(ActualWidth, ActualHeight));
            }
        }
    }
}
