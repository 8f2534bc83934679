// Stand-in for Actipro Gauge's linear gauge: a bar, horizontal or vertical, drawn in code in its
// frame and rim with, for every tick set of every scale, its tick marks and labels along the bar
// and its markers at their values.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.Gauge.Primitives;

namespace ActiproSoftware.Windows.Controls.Gauge
{
    public class LinearGauge : DialGaugeBase
    {
        public static readonly DependencyProperty RimTypeProperty = RegisterLook("RimType", typeof(LinearGauge), RectangularRimType.SingleRoundedRectangular);
        public static readonly DependencyProperty FrameTypeProperty = RegisterLook("FrameType", typeof(LinearGauge), RectangularFrameType.Rounded);
        public static readonly DependencyProperty OrientationProperty = RegisterLook("Orientation", typeof(LinearGauge), Orientation.Horizontal);

        private static readonly Brush MetallicBrush = Freeze<Brush>(new LinearGradientBrush(Colors.Gainsboro, Colors.DimGray, 90));
        private static readonly Brush ShadowBrush = Freeze<Brush>(new SolidColorBrush(Color.FromArgb(70, 0, 0, 0)));

        public LinearGauge()
            : base(new Size(300, 80))
        {
            Scales = new GaugePartCollection<LinearScale>();
            Watch(Scales);
        }

        public GaugePartCollection<LinearScale> Scales { get; }

        public RectangularRimType RimType { get { return (RectangularRimType)GetValue(RimTypeProperty); } set { SetValue(RimTypeProperty, value); } }
        public RectangularFrameType FrameType { get { return (RectangularFrameType)GetValue(FrameTypeProperty); } set { SetValue(FrameTypeProperty, value); } }
        /// <summary>A vertical bar runs from the bottom up.</summary>
        public Orientation Orientation { get { return (Orientation)GetValue(OrientationProperty); } set { SetValue(OrientationProperty, value); } }

        protected override void RenderDial(DrawingContext dc, Size size)
        {
            // A vertical bar is the horizontal one turned a quarter left: it is drawn along the
            // height, and its labels are turned back upright.
            bool vertical = Orientation == Orientation.Vertical;
            if (vertical)
            {
                dc.PushTransform(new MatrixTransform(0, -1, 1, 0, 0, size.Height));
                size = new Size(size.Height, size.Width);
            }
            RenderBar(dc, size, vertical);
            if (vertical)
                dc.Pop();
        }

        private void RenderBar(DrawingContext dc, Size size, bool vertical)
        {
            double thickness = FrameType == RectangularFrameType.Rounded ? 0.03 : 0.07;
            double edge = Math.Min(size.Width, size.Height) * thickness;
            double corner = FrameType == RectangularFrameType.Rounded ? Math.Min(size.Width, size.Height) * 0.12 : 3;
            Rect box = new Rect(size);
            if (FrameType == RectangularFrameType.ThickWithShadow)
            {
                box = new Rect(0, 0, size.Width * 0.98, size.Height * 0.95);
                dc.DrawRoundedRectangle(ShadowBrush, null, new Rect(size.Width * 0.02, size.Height * 0.05, box.Width, box.Height), corner, corner);
            }
            dc.DrawRoundedRectangle(MetallicBrush, null, box, corner, corner);
            if (FrameType == RectangularFrameType.FrontAndSideShaded)
                dc.DrawRoundedRectangle(new LinearGradientBrush(Colors.Transparent, Color.FromArgb(110, 0, 0, 0), 0), null, box, corner, corner);

            // The rim inside the frame, the face inside the rim.
            box.Inflate(-edge, -edge);
            double rimCorner = RimType == RectangularRimType.SingleOuterRectangular ? 0 : Math.Max(0, corner - edge);
            dc.DrawRoundedRectangle(RimBrush, null, box, rimCorner, rimCorner);
            box.Inflate(-edge, -edge);
            if (box.Width <= 0 || box.Height <= 0)
                return;
            dc.DrawRoundedRectangle(BackgroundBrush, null, box, rimCorner, rimCorner);
            if (RimType == RectangularRimType.MultipleOuterRectangularConvex)
            {
                dc.DrawRoundedRectangle(new LinearGradientBrush(Color.FromArgb(90, 255, 255, 255), Colors.Transparent, 90), null,
                    new Rect(box.X, box.Y, box.Width, box.Height / 2), rimCorner, rimCorner);
                dc.DrawRoundedRectangle(null, new Pen(RimBrush, Math.Max(1, edge / 2)), new Rect(box.X + edge, box.Y + edge, Math.Max(0, box.Width - edge * 2), Math.Max(0, box.Height - edge * 2)), rimCorner, rimCorner);
            }

            double left = box.Left + box.Width * 0.05;
            double right = box.Right - box.Width * 0.05;
            double track = box.Top + box.Height * 0.5;
            double unit = Math.Min(box.Height, box.Width / 4);
            if (right - left <= 4 || unit <= 4)
                return;

            foreach (LinearScale scale in Scales)
            {
                foreach (LinearTickSet tickSet in scale.TickSets)
                {
                    Func<double, double> x = value => left + (right - left) * tickSet.Fraction(value);

                    if (ScaleBackgroundBrush != null)
                    {
                        double band = Length(MajorTickMarkExtent, unit);
                        dc.DrawRectangle(ScaleBackgroundBrush, null, new Rect(left, track - band, right - left, band));
                    }
                    else
                    {
                        dc.DrawLine(new Pen(TickMarkBackgroundBrush, Math.Max(1, unit * 0.02)), new Point(left, track), new Point(right, track));
                    }

                    foreach (GaugePart tick in tickSet.Ticks)
                    {
                        TickMarkBase mark = tick as TickMarkBase;
                        if (mark != null)
                        {
                            RenderTickMarks(dc, tickSet, mark.IsMajor, (value, extent) => Tuple.Create(new Point(x(value), track - extent), new Point(x(value), track)), unit);
                        }
                        else if (tick is TickLabelBase)
                        {
                            foreach (double value in tickSet.MajorValues())
                            {
                                FormattedText text = Text(TickSetBase.Label(value), Length(FontSize, unit * 1.8));
                                Point at = new Point(x(value), track + Length(FontScaleOffset, unit) + text.Height / 2);
                                if (vertical)
                                    dc.PushTransform(new RotateTransform(90, at.X, at.Y));
                                dc.DrawText(text, new Point(at.X - text.Width / 2, at.Y - text.Height / 2));
                                if (vertical)
                                    dc.Pop();
                            }
                        }
                    }

                    foreach (PointerBase pointer in tickSet.Pointers)
                    {
                        // Only LinearPointerMarker pointers are drawn, as a triangle whose tip
                        // sits on the value; any other pointer in the tick set is skipped. This
                        // differs from Actipro's LinearGauge, which also draws bar pointers such
                        // as LinearPointerBar.
                        LinearPointerMarker marker = pointer as LinearPointerMarker;
                        if (marker == null)
                            continue;

                        // A triangle over the track, its tip on the value.
                        double at = x(marker.Value);
                        double half = Length(PointerAscent, unit * 1.5);
                        double height = Length(PointerExtent, unit * 0.4);
                        dc.DrawGeometry(PointerBackgroundBrush, null, Polygon(new Point(at, track), new Point(at - half, track - height), new Point(at + half, track - height)));
                    }
                }
            }
        }
    }

    public class LinearScale : ScaleBase<LinearTickSet>
    {
    }

    public class LinearTickSet : TickSetBase
    {
    }

    public class LinearTickMarkMajor : TickMarkBase
    {
        public LinearTickMarkMajor()
            : base(true)
        {
        }
    }

    public class LinearTickMarkMinor : TickMarkBase
    {
        public LinearTickMarkMinor()
            : base(false)
        {
        }
    }

    public class LinearTickLabelMajor : TickLabelBase
    {
    }

    public class LinearPointerMarker : ValuePointerBase
    {
    }
}
