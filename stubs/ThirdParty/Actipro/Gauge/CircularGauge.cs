// Stand-in for Actipro Gauge's circular gauge: a round dial drawn in code with, for every tick set
// of every scale, its tick marks and labels along a 270-degree arc, its needles at their values
// and its cap at the centre.
using System;
using System.Windows;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.Gauge.Primitives;

namespace ActiproSoftware.Windows.Controls.Gauge
{
    public class CircularGauge : DialGaugeBase
    {
        // The arc starts at the lower left and runs clockwise to the lower right.
        private const double StartAngle = 135;
        private const double SweepAngle = 270;

        private static readonly Brush RimBrush = Freeze(new SolidColorBrush(Color.FromRgb(110, 110, 110)));
        private static readonly Brush FaceBrush = Freeze(new SolidColorBrush(Color.FromRgb(45, 45, 48)));
        private static readonly Brush NeedleBrush = Brushes.OrangeRed;
        private static readonly Brush CapBrush = Brushes.DimGray;
        private static readonly Pen MajorPen = Freeze(new Pen(Brushes.White, 2));
        private static readonly Pen MinorPen = Freeze(new Pen(Brushes.White, 1));

        public CircularGauge()
            : base(new Size(150, 150))
        {
            Scales = new GaugePartCollection<CircularScale>();
            Watch(Scales);
        }

        public GaugePartCollection<CircularScale> Scales { get; }

        protected override void RenderDial(DrawingContext dc, Size size)
        {
            double radius = Math.Min(size.Width, size.Height) / 2 - 1;
            if (radius <= 4)
                return;

            Point center = new Point(size.Width / 2, size.Height / 2);
            dc.DrawEllipse(RimBrush, null, center, radius, radius);
            dc.DrawEllipse(FaceBrush, null, center, radius * 0.94, radius * 0.94);

            foreach (CircularScale scale in Scales)
            {
                foreach (CircularTickSet tickSet in scale.TickSets)
                    RenderTickSet(dc, tickSet, center, radius);
            }
        }

        private void RenderTickSet(DrawingContext dc, CircularTickSet tickSet, Point center, double radius)
        {
            foreach (GaugePart tick in tickSet.Ticks)
            {
                TickMarkBase mark = tick as TickMarkBase;
                if (mark != null)
                {
                    double inner = radius * (mark.IsMajor ? 0.74 : 0.80);
                    Pen pen = mark.IsMajor ? MajorPen : MinorPen;
                    foreach (double value in mark.IsMajor ? tickSet.MajorValues() : tickSet.MinorValues())
                    {
                        double angle = Angle(tickSet, value);
                        dc.DrawLine(pen, At(center, inner, angle), At(center, radius * 0.86, angle));
                    }
                }
                else if (tick is TickLabelBase)
                {
                    foreach (double value in tickSet.MajorValues())
                    {
                        FormattedText text = Text(TickSetBase.Label(value), radius * 0.13, Brushes.White);
                        Point at = At(center, radius * 0.58, Angle(tickSet, value));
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
                    StreamGeometry shape = new StreamGeometry();
                    using (StreamGeometryContext context = shape.Open())
                    {
                        context.BeginFigure(At(center, radius * 0.82, angle), true, true);
                        context.LineTo(At(center, radius * 0.04, angle + 90), false, false);
                        context.LineTo(At(center, radius * 0.15, angle + 180), false, false);
                        context.LineTo(At(center, radius * 0.04, angle - 90), false, false);
                    }
                    shape.Freeze();
                    dc.DrawGeometry(NeedleBrush, null, shape);
                }
                else if (pointer is CircularPointerCap)
                {
                    dc.DrawEllipse(CapBrush, null, center, radius * 0.09, radius * 0.09);
                }
            }
        }

        private static double Angle(TickSetBase tickSet, double value)
        {
            return StartAngle + SweepAngle * tickSet.Fraction(value);
        }

        private static Point At(Point center, double distance, double angle)
        {
            double radians = angle * Math.PI / 180;
            return new Point(center.X + distance * Math.Cos(radians), center.Y + distance * Math.Sin(radians));
        }

        private static T Freeze<T>(T freezable) where T : Freezable
        {
            freezable.Freeze();
            return freezable;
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
