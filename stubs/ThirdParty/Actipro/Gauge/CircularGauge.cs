// Stand-in for Actipro Gauge's circular gauge: a round dial (or, with a sweep of 180 degrees or
// less, a half dial; with a square rim, a square one) drawn in code in its frame, rim and face,
// with, for every tick set of every scale, its tick marks and labels along an arc from StartAngle
// through SweepAngle, its needles at their values and its cap at the centre.
using System;
using System.Windows;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.Gauge.Primitives;
using ActiproSoftware.Windows.Data;

namespace ActiproSoftware.Windows.Controls.Gauge
{
    public class CircularGauge : DialGaugeBase
    {
        public static readonly DependencyProperty PointerCapBrushProperty = RegisterLook<Brush>("PointerCapBrush", typeof(CircularGauge), Brushes.DimGray);
        public static readonly DependencyProperty BackgroundTypeProperty = RegisterLook("BackgroundType", typeof(CircularGauge), CircularBackgroundType.Flat);
        public static readonly DependencyProperty RimTypeProperty = RegisterLook("RimType", typeof(CircularGauge), CircularRimType.CircleWithMetallic);
        public static readonly DependencyProperty FrameTypeProperty = RegisterLook("FrameType", typeof(CircularGauge), CircularFrameType.Simple);
        public static readonly DependencyProperty PointerNeedleTypeProperty = RegisterLook("PointerNeedleType", typeof(CircularGauge), PointerNeedleType.CircularFeather);
        public static readonly DependencyProperty PointerCapTypeProperty = RegisterLook("PointerCapType", typeof(CircularGauge), PointerCapType.Circular);
        public static readonly DependencyProperty PointerCapExtentProperty = RegisterLook("PointerCapExtent", typeof(CircularGauge), Unit.Percentage(18));
        // The arc starts at the lower left and runs clockwise to the lower right.
        public static readonly DependencyProperty StartAngleProperty = RegisterLook("StartAngle", typeof(CircularGauge), 135d);
        public static readonly DependencyProperty SweepAngleProperty = RegisterLook("SweepAngle", typeof(CircularGauge), 270d);

        private static readonly Brush MetallicBrush = Freeze<Brush>(new LinearGradientBrush(Colors.Gainsboro, Colors.DimGray, 45));
        private static readonly Brush IndigoBrush = Freeze<Brush>(new LinearGradientBrush(Colors.SlateBlue, Colors.Indigo, 45));
        private static readonly Brush ShadowBrush = Freeze<Brush>(new SolidColorBrush(Color.FromArgb(70, 0, 0, 0)));

        public CircularGauge()
            : base(new Size(150, 150))
        {
            Scales = new GaugePartCollection<CircularScale>();
            Watch(Scales);
        }

        public GaugePartCollection<CircularScale> Scales { get; }

        public Brush PointerCapBrush { get { return (Brush)GetValue(PointerCapBrushProperty); } set { SetValue(PointerCapBrushProperty, value); } }
        /// <summary>Flat fills the face with BackgroundBrush; the metallic types add a sheen of their tint.</summary>
        public CircularBackgroundType BackgroundType { get { return (CircularBackgroundType)GetValue(BackgroundTypeProperty); } set { SetValue(BackgroundTypeProperty, value); } }
        public CircularRimType RimType { get { return (CircularRimType)GetValue(RimTypeProperty); } set { SetValue(RimTypeProperty, value); } }
        public CircularFrameType FrameType { get { return (CircularFrameType)GetValue(FrameTypeProperty); } set { SetValue(FrameTypeProperty, value); } }
        public PointerNeedleType PointerNeedleType { get { return (PointerNeedleType)GetValue(PointerNeedleTypeProperty); } set { SetValue(PointerNeedleTypeProperty, value); } }
        public PointerCapType PointerCapType { get { return (PointerCapType)GetValue(PointerCapTypeProperty); } set { SetValue(PointerCapTypeProperty, value); } }
        /// <summary>The diameter of the cap.</summary>
        public Unit PointerCapExtent { get { return (Unit)GetValue(PointerCapExtentProperty); } set { SetValue(PointerCapExtentProperty, value); } }
        /// <summary>Degrees clockwise from the right of the centre.</summary>
        public double StartAngle { get { return (double)GetValue(StartAngleProperty); } set { SetValue(StartAngleProperty, value); } }
        public double SweepAngle { get { return (double)GetValue(SweepAngleProperty); } set { SetValue(SweepAngleProperty, value); } }

        protected override void RenderDial(DrawingContext dc, Size size)
        {
            // A half dial is its upper half and a strip below the centre for the cap.
            bool half = SweepAngle <= 180;
            double radius = Math.Min(size.Width / 2, half ? size.Height / 1.2 : size.Height / 2) - 1;
            if (radius <= 4)
                return;

            Point center = new Point(size.Width / 2, half ? (size.Height - radius * 1.2) / 2 + radius : size.Height / 2);
            bool square = RimType == CircularRimType.LargeRectangularSemiSquare || FrameType == CircularFrameType.DoubleRoundedAndClippedCorners;

            // The frame, outermost.
            double frame = FrameType == CircularFrameType.Simple ? 0.02
                : FrameType == CircularFrameType.Thick || FrameType == CircularFrameType.ThickWithDropShadow ? 0.08 : 0.05;
            if (FrameType == CircularFrameType.ThickWithDropShadow)
            {
                radius *= 0.97;
                dc.DrawGeometry(ShadowBrush, null, Shape(center + new Vector(radius * 0.03, radius * 0.03), radius, half, square));
            }
            dc.DrawGeometry(FrameType == CircularFrameType.IndigoMetallicRing ? IndigoBrush : MetallicBrush, null, Shape(center, radius, half, square));
            if (FrameType == CircularFrameType.BackBorderWithMetallicDoubleRing || FrameType == CircularFrameType.DoubleRoundedAndClippedCorners)
                dc.DrawGeometry(null, new Pen(Brushes.DimGray, Math.Max(1, radius * 0.01)), Shape(center, radius * (1 - frame / 2), half, square));

            // The rim, inside the frame.
            double rim = radius * (1 - frame);
            dc.DrawGeometry(RimBrush, null, Shape(center, rim, half, square));
            if (RimType == CircularRimType.CircleWithMetallic)
                dc.DrawGeometry(new RadialGradientBrush(Color.FromArgb(110, 255, 255, 255), Colors.Transparent) { GradientOrigin = new Point(0.3, 0.2) }, null, Shape(center, rim, half, square));
            if (RimType == CircularRimType.NotchedSemiGaugeWithDoubleBorder)
                dc.DrawGeometry(null, new Pen(Brushes.Black, Math.Max(1, rim * 0.01)), Shape(center, rim * 0.97, half, square));

            // The face, inside the rim.
            double face = rim * 0.93;
            dc.DrawGeometry(BackgroundBrush, null, Shape(center, face, half, square));
            if (BackgroundType != CircularBackgroundType.Flat)
            {
                Color tint = BackgroundType == CircularBackgroundType.IndigoMetallic ? Colors.Indigo
                    : BackgroundType == CircularBackgroundType.RedMetallic ? Colors.Red : Colors.White;
                dc.DrawGeometry(new RadialGradientBrush(Color.FromArgb(120, tint.R, tint.G, tint.B), Colors.Transparent) { GradientOrigin = new Point(0.35, 0.25), RadiusX = 0.7, RadiusY = 0.7 },
                    null, Shape(center, face, half, square));
            }

            foreach (CircularScale scale in Scales)
            {
                foreach (CircularTickSet tickSet in scale.TickSets)
                    RenderTickSet(dc, tickSet, center, face, rim);
            }
        }

        /// <summary>
        /// The outline of the dial at the given radius.
        /// </summary>
        private static Geometry Shape(Point center, double radius, bool half, bool square)
        {
            Rect box = new Rect(center.X - radius, center.Y - radius, radius * 2, half ? radius * 1.2 : radius * 2);
            if (square)
                return new RectangleGeometry(box, radius * 0.15, radius * 0.15);
            if (!half)
                return new EllipseGeometry(center, radius, radius);

            // The upper half of the circle over a strip with rounded ends.
            return new CombinedGeometry(GeometryCombineMode.Union,
                new CombinedGeometry(GeometryCombineMode.Intersect, new EllipseGeometry(center, radius, radius), new RectangleGeometry(box)),
                new RectangleGeometry(new Rect(box.Left, center.Y - radius * 0.1, box.Width, radius * 0.3), radius * 0.1, radius * 0.1));
        }

        private void RenderTickSet(DrawingContext dc, CircularTickSet tickSet, Point center, double radius, double rim)
        {
            double scaleRadius = radius * 0.92;

            if (ScaleBackgroundBrush != null && tickSet.HasRange)
            {
                double band = Length(MajorTickMarkExtent, radius);
                dc.DrawGeometry(null, new Pen(ScaleBackgroundBrush, band), Arc(center, scaleRadius - band / 2, StartAngle, SweepAngle));
            }

            if (RimType == CircularRimType.Notched || RimType == CircularRimType.NotchedSemiGaugeWithDoubleBorder)
            {
                // A notch in the rim at each major value.
                Pen notch = new Pen(BackgroundBrush, Math.Max(1, radius * 0.02));
                foreach (double value in tickSet.MajorValues())
                    dc.DrawLine(notch, At(center, radius, Angle(tickSet, value)), At(center, rim, Angle(tickSet, value)));
            }

            foreach (GaugePart tick in tickSet.Ticks)
            {
                TickMarkBase mark = tick as TickMarkBase;
                if (mark != null)
                {
                    RenderTickMarks(dc, tickSet, mark.IsMajor,
                        (value, extent) => Tuple.Create(At(center, scaleRadius, Angle(tickSet, value)), At(center, scaleRadius - extent, Angle(tickSet, value))), radius);
                }
                else if (tick is TickLabelBase)
                {
                    double labelRadius = scaleRadius - Length(MajorTickMarkExtent, radius) - Length(FontScaleOffset, radius);
                    foreach (double value in tickSet.MajorValues())
                    {
                        FormattedText text = Text(TickSetBase.Label(value), Length(FontSize, radius * 2));
                        Point at = At(center, labelRadius - text.Height / 2, Angle(tickSet, value));
                        dc.DrawText(text, new Point(at.X - text.Width / 2, at.Y - text.Height / 2));
                    }
                }
            }

            foreach (PointerBase pointer in tickSet.Pointers)
            {
                CircularPointerNeedle needle = pointer as CircularPointerNeedle;
                if (needle != null)
                {
                    double angle = Angle(tickSet, needle.Value);
                    double length = Length(PointerExtent, radius);
                    double width = Length(PointerAscent, radius);
                    Func<double, double, Point> point = (along, across) => At(center, along, angle) + (At(center, across, angle + 90) - center);
                    Geometry shape;
                    switch (PointerNeedleType)
                    {
                        case PointerNeedleType.CircularThick:
                            shape = Polygon(point(length, 0), point(length * 0.85, width), point(-length * 0.1, width), point(-length * 0.1, -width), point(length * 0.85, -width));
                            break;
                        case PointerNeedleType.Needle:
                            shape = Polygon(point(length, 0), point(0, width), point(0, -width));
                            break;
                        default:
                            // A feather: a long point ahead of the centre and a short tail behind it.
                            shape = Polygon(point(length, 0), point(0, width), point(-length * 0.2, 0), point(0, -width));
                            break;
                    }
                    dc.DrawGeometry(PointerBackgroundBrush, null, shape);
                }
                else if (pointer is CircularPointerCap)
                {
                    // Circular is the only cap type.
                    double cap = Length(PointerCapExtent, radius) / 2;
                    dc.DrawEllipse(PointerCapBrush, null, center, cap, cap);
                }
            }
        }

        private double Angle(TickSetBase tickSet, double value)
        {
            return StartAngle + SweepAngle * tickSet.Fraction(value);
        }

        private static Geometry Arc(Point center, double radius, double startAngle, double sweepAngle)
        {
            StreamGeometry arc = new StreamGeometry();
            using (StreamGeometryContext context = arc.Open())
            {
                context.BeginFigure(At(center, radius, startAngle), false, false);
                context.ArcTo(At(center, radius, startAngle + sweepAngle), new Size(radius, radius), 0, sweepAngle > 180, SweepDirection.Clockwise, true, false);
            }
            arc.Freeze();
            return arc;
        }

        private static Point At(Point center, double distance, double angle)
        {
            double radians = angle * Math.PI / 180;
            return new Point(center.X + distance * Math.Cos(radians), center.Y + distance * Math.Sin(radians));
        }
    }

    public class CircularScale : ScaleBase<CircularTickSet>
    {
    }

    public class CircularTickSet : TickSetBase
    {
    }

    public class CircularTickMarkMajor : TickMarkBase
    {
        public CircularTickMarkMajor()
            : base(true)
        {
        }
    }

    public class CircularTickMarkMinor : TickMarkBase
    {
        public CircularTickMarkMinor()
            : base(false)
        {
        }
    }

    public class CircularTickLabelMajor : TickLabelBase
    {
    }

    public class CircularPointerNeedle : ValuePointerBase
    {
    }

    public class CircularPointerCap : PointerBase
    {
    }
}
