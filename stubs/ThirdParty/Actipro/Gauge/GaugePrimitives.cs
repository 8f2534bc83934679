// Stand-in for Actipro Gauge's primitives (ActiproSoftware.Windows.Controls.Gauge.Primitives):
// the parts a gauge is described with (scales, tick sets, ticks, pointers), which tell the gauge
// to draw itself again when they change, and the base classes of the gauges, which draw their
// dial in code, with the brushes, shapes and sizes of their look properties, and lay their Items
// over it.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ActiproSoftware.Windows.Data;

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
    /// A gauge with a dial drawn in code from its scales, and Items laid over the dial. Its look
    /// properties give the brushes, tick marks, pointer and labels; the sizes are percentages of
    /// the dial's size (for a round dial, of its radius; the font, of its diameter).
    /// </summary>
    public abstract class DialGaugeBase : GaugeBase
    {
        public static readonly DependencyProperty BackgroundBrushProperty = RegisterLook("BackgroundBrush", typeof(DialGaugeBase), Freeze<Brush>(new SolidColorBrush(Color.FromRgb(45, 45, 48))));
        public static readonly DependencyProperty RimBrushProperty = RegisterLook("RimBrush", typeof(DialGaugeBase), Freeze<Brush>(new SolidColorBrush(Color.FromRgb(110, 110, 110))));
        public static readonly DependencyProperty ScaleBackgroundBrushProperty = RegisterLook<Brush>("ScaleBackgroundBrush", typeof(DialGaugeBase), null);
        public static readonly DependencyProperty PointerBackgroundBrushProperty = RegisterLook<Brush>("PointerBackgroundBrush", typeof(DialGaugeBase), Brushes.OrangeRed);
        public static readonly DependencyProperty TickMarkBackgroundBrushProperty = RegisterLook<Brush>("TickMarkBackgroundBrush", typeof(DialGaugeBase), Brushes.White);
        public static readonly DependencyProperty TickMarkBorderBrushProperty = RegisterLook<Brush>("TickMarkBorderBrush", typeof(DialGaugeBase), null);
        public static readonly DependencyProperty TickMarkBorderWidthProperty = RegisterLook("TickMarkBorderWidth", typeof(DialGaugeBase), 0d);
        public static readonly DependencyProperty FontForegroundProperty = RegisterLook<Brush>("FontForeground", typeof(DialGaugeBase), Brushes.White);
        public static readonly DependencyProperty MajorTickMarkTypeProperty = RegisterLook("MajorTickMarkType", typeof(DialGaugeBase), TickMarkType.Diamond);
        public static readonly DependencyProperty MinorTickMarkTypeProperty = RegisterLook("MinorTickMarkType", typeof(DialGaugeBase), TickMarkType.Circle);
        public static readonly DependencyProperty MajorTickMarkExtentProperty = RegisterLook("MajorTickMarkExtent", typeof(DialGaugeBase), Unit.Percentage(12));
        public static readonly DependencyProperty MajorTickMarkAscentProperty = RegisterLook("MajorTickMarkAscent", typeof(DialGaugeBase), Unit.Percentage(4));
        public static readonly DependencyProperty MinorTickMarkExtentProperty = RegisterLook("MinorTickMarkExtent", typeof(DialGaugeBase), Unit.Percentage(5));
        public static readonly DependencyProperty MinorTickMarkAscentProperty = RegisterLook("MinorTickMarkAscent", typeof(DialGaugeBase), Unit.Percentage(1));
        public static readonly DependencyProperty PointerExtentProperty = RegisterLook("PointerExtent", typeof(DialGaugeBase), Unit.Percentage(80));
        public static readonly DependencyProperty PointerAscentProperty = RegisterLook("PointerAscent", typeof(DialGaugeBase), Unit.Percentage(5));
        public static readonly DependencyProperty FontFamilyProperty = RegisterLook("FontFamily", typeof(DialGaugeBase), new FontFamily("Segoe UI"));
        public static readonly DependencyProperty FontSizeProperty = RegisterLook("FontSize", typeof(DialGaugeBase), Unit.Percentage(10));
        public static readonly DependencyProperty FontScaleOffsetProperty = RegisterLook("FontScaleOffset", typeof(DialGaugeBase), Unit.Percentage(10));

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

        /// <summary>The face of the dial.</summary>
        public Brush BackgroundBrush { get { return (Brush)GetValue(BackgroundBrushProperty); } set { SetValue(BackgroundBrushProperty, value); } }
        /// <summary>The rim round the face.</summary>
        public Brush RimBrush { get { return (Brush)GetValue(RimBrushProperty); } set { SetValue(RimBrushProperty, value); } }
        /// <summary>The band under the tick marks; none when null.</summary>
        public Brush ScaleBackgroundBrush { get { return (Brush)GetValue(ScaleBackgroundBrushProperty); } set { SetValue(ScaleBackgroundBrushProperty, value); } }
        public Brush PointerBackgroundBrush { get { return (Brush)GetValue(PointerBackgroundBrushProperty); } set { SetValue(PointerBackgroundBrushProperty, value); } }
        public Brush TickMarkBackgroundBrush { get { return (Brush)GetValue(TickMarkBackgroundBrushProperty); } set { SetValue(TickMarkBackgroundBrushProperty, value); } }
        /// <summary>The outline of the tick marks, drawn TickMarkBorderWidth wide; none at 0.</summary>
        public Brush TickMarkBorderBrush { get { return (Brush)GetValue(TickMarkBorderBrushProperty); } set { SetValue(TickMarkBorderBrushProperty, value); } }
        public double TickMarkBorderWidth { get { return (double)GetValue(TickMarkBorderWidthProperty); } set { SetValue(TickMarkBorderWidthProperty, value); } }
        /// <summary>The tick labels.</summary>
        public Brush FontForeground { get { return (Brush)GetValue(FontForegroundProperty); } set { SetValue(FontForegroundProperty, value); } }
        public TickMarkType MajorTickMarkType { get { return (TickMarkType)GetValue(MajorTickMarkTypeProperty); } set { SetValue(MajorTickMarkTypeProperty, value); } }
        public TickMarkType MinorTickMarkType { get { return (TickMarkType)GetValue(MinorTickMarkTypeProperty); } set { SetValue(MinorTickMarkTypeProperty, value); } }
        /// <summary>The length of a major tick mark, across the scale.</summary>
        public Unit MajorTickMarkExtent { get { return (Unit)GetValue(MajorTickMarkExtentProperty); } set { SetValue(MajorTickMarkExtentProperty, value); } }
        /// <summary>The width of a major tick mark, along the scale.</summary>
        public Unit MajorTickMarkAscent { get { return (Unit)GetValue(MajorTickMarkAscentProperty); } set { SetValue(MajorTickMarkAscentProperty, value); } }
        public Unit MinorTickMarkExtent { get { return (Unit)GetValue(MinorTickMarkExtentProperty); } set { SetValue(MinorTickMarkExtentProperty, value); } }
        public Unit MinorTickMarkAscent { get { return (Unit)GetValue(MinorTickMarkAscentProperty); } set { SetValue(MinorTickMarkAscentProperty, value); } }
        /// <summary>The length of a pointer.</summary>
        public Unit PointerExtent { get { return (Unit)GetValue(PointerExtentProperty); } set { SetValue(PointerExtentProperty, value); } }
        /// <summary>The half width of a pointer.</summary>
        public Unit PointerAscent { get { return (Unit)GetValue(PointerAscentProperty); } set { SetValue(PointerAscentProperty, value); } }
        public FontFamily FontFamily { get { return (FontFamily)GetValue(FontFamilyProperty); } set { SetValue(FontFamilyProperty, value); } }
        public Unit FontSize { get { return (Unit)GetValue(FontSizeProperty); } set { SetValue(FontSizeProperty, value); } }
        /// <summary>The gap between the major tick marks and their labels.</summary>
        public Unit FontScaleOffset { get { return (Unit)GetValue(FontScaleOffsetProperty); } set { SetValue(FontScaleOffsetProperty, value); } }

        /// <summary>
        /// Registers a look property: a change draws the dial again.
        /// </summary>
        protected static DependencyProperty RegisterLook<T>(string name, Type ownerType, T defaultValue)
        {
            return DependencyProperty.Register(name, typeof(T), ownerType,
                new PropertyMetadata(defaultValue, (d, e) => ((DialGaugeBase)d).m_Dial.InvalidateVisual()));
        }

        protected static T Freeze<T>(T freezable) where T : Freezable
        {
            freezable.Freeze();
            return freezable;
        }

        /// <summary>
        /// A size given as a percentage of the given length.
        /// </summary>
        protected static double Length(Unit unit, double of)
        {
            return of * unit.Value / 100;
        }

        /// <summary>
        /// Draws the dial in a box of the given size.
        /// </summary>
        protected abstract void RenderDial(DrawingContext dc, Size size);

        /// <summary>
        /// Draws the major or the minor tick marks of a tick set, each of its type from the outer
        /// point to the inner one that the given function places at a value, as wide as its
        /// ascent given in the same length as its extent.
        /// </summary>
        protected void RenderTickMarks(DrawingContext dc, TickSetBase tickSet, bool isMajor, Func<double, double, Tuple<Point, Point>> placeAt, double of)
        {
            TickMarkType type = isMajor ? MajorTickMarkType : MinorTickMarkType;
            double extent = Length(isMajor ? MajorTickMarkExtent : MinorTickMarkExtent, of);
            double half = Length(isMajor ? MajorTickMarkAscent : MinorTickMarkAscent, of) / 2;
            Pen border = TickMarkBorderBrush != null && TickMarkBorderWidth > 0 ? new Pen(TickMarkBorderBrush, TickMarkBorderWidth) : null;

            foreach (double value in isMajor ? tickSet.MajorValues() : tickSet.MinorValues())
            {
                Tuple<Point, Point> ends = placeAt(value, extent);
                Point outer = ends.Item1;
                Point inner = ends.Item2;
                Point middle = new Point((outer.X + inner.X) / 2, (outer.Y + inner.Y) / 2);
                Vector across = outer - inner;
                across = across.Length > 0 ? new Vector(-across.Y, across.X) / across.Length * half : new Vector();

                switch (type)
                {
                    case TickMarkType.Circle:
                        double radius = Math.Max(half, extent / 2);
                        dc.DrawEllipse(TickMarkBackgroundBrush, border, middle, radius, radius);
                        break;
                    case TickMarkType.OutsideDoubleTriangle:
                        // Two triangles end to end, their bases outwards.
                        dc.DrawGeometry(TickMarkBackgroundBrush, border, Polygon(outer + across, outer - across, middle));
                        dc.DrawGeometry(TickMarkBackgroundBrush, border, Polygon(middle + across, middle - across, inner));
                        break;
                    default:
                        dc.DrawGeometry(TickMarkBackgroundBrush, border, Polygon(outer, middle + across, inner, middle - across));
                        break;
                }
            }
        }

        protected static Geometry Polygon(params Point[] points)
        {
            StreamGeometry shape = new StreamGeometry();
            using (StreamGeometryContext context = shape.Open())
            {
                context.BeginFigure(points[0], true, true);
                for (int i = 1; i < points.Length; i++)
                    context.LineTo(points[i], true, false);
            }
            shape.Freeze();
            return shape;
        }

        /// <summary>
        /// Draws the dial again when the list of scales or one of its parts changes.
        /// </summary>
        protected void Watch<T>(GaugePartCollection<T> scales) where T : GaugePart
        {
            scales.Changed += (sender, e) => m_Dial.InvalidateVisual();
        }

        /// <summary>
        /// A tick label in the gauge's font and foreground.
        /// </summary>
        protected FormattedText Text(string text, double size)
        {
            return new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface(FontFamily ?? new FontFamily("Segoe UI"), FontStyles.Normal, FontWeights.Normal, FontStretches.Normal),
                Math.Max(size, 1), FontForeground ?? Brushes.White, VisualTreeHelper.GetDpi(this).PixelsPerDip);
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
