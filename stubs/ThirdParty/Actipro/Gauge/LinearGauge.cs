// Stand-in for Actipro Gauge's linear gauge: a horizontal bar drawn in code with, for every tick
// set of every scale, its tick marks and labels along the bar and its markers at their values.
using System;
using System.Windows;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.Gauge.Primitives;

namespace ActiproSoftware.Windows.Controls.Gauge
{
    public class LinearGauge : DialGaugeBase
    {
        private static readonly Brush FaceBrush = Freeze(new SolidColorBrush(Color.FromRgb(45, 45, 48)));
        private static readonly Brush MarkerBrush = Brushes.OrangeRed;
        private static readonly Pen TrackPen = Freeze(new Pen(Brushes.White, 2));
        private static readonly Pen MajorPen = Freeze(new Pen(Brushes.White, 2));
        private static readonly Pen MinorPen = Freeze(new Pen(Brushes.White, 1));

        public LinearGauge()
            : base(new Size(300, 80))
        {
            Scales = new GaugePartCollection<LinearScale>();
            Watch(Scales);
        }

        public GaugePartCollection<LinearScale> Scales { get; }

        protected override void RenderDial(DrawingContext dc, Size size)
        {
            dc.DrawRoundedRectangle(FaceBrush, null, new Rect(size), 4, 4);

            double left = size.Width * 0.06;
            double right = size.Width * 0.94;
            double track = size.Height * 0.5;
            double unit = Math.Min(size.Height, size.Width / 4);
            if (right - left <= 4 || unit <= 4)
                return;

            dc.DrawLine(TrackPen, new Point(left, track), new Point(right, track));

            foreach (LinearScale scale in Scales)
            {
                foreach (LinearTickSet tickSet in scale.TickSets)
                {
                    Func<double, double> x = value => left + (right - left) * tickSet.Fraction(value);

                    foreach (GaugePart tick in tickSet.Ticks)
                    {
                        TickMarkBase mark = tick as TickMarkBase;
                        if (mark != null)
                        {
                            double length = unit * (mark.IsMajor ? 0.2 : 0.1);
                            Pen pen = mark.IsMajor ? MajorPen : MinorPen;
                            foreach (double value in mark.IsMajor ? tickSet.MajorValues() : tickSet.MinorValues())
                                dc.DrawLine(pen, new Point(x(value), track - length), new Point(x(value), track));
                        }
                        else if (tick is TickLabelBase)
                        {
                            foreach (double value in tickSet.MajorValues())
                            {
                                FormattedText text = Text(TickSetBase.Label(value), unit * 0.18, Brushes.White);
                                dc.DrawText(text, new Point(x(value) - text.Width / 2, track + unit * 0.06));
                            }
                        }
                    }

                    foreach (PointerBase pointer in tickSet.Pointers)
                    {
                        LinearPointerMarker marker = pointer as LinearPointerMarker;
                        if (marker == null)
                            continue;

                        // A triangle over the track, its tip on the value.
                        double at = x(marker.Value);
                        double half = unit * 0.09;
                        StreamGeometry shape = new StreamGeometry();
                        using (StreamGeometryContext context = shape.Open())
                        {
                            context.BeginFigure(new Point(at, track), true, true);
                            context.LineTo(new Point(at - half, track - unit * 0.3), false, false);
                            context.LineTo(new Point(at + half, track - unit * 0.3), false, false);
                        }
                        shape.Freeze();
                        dc.DrawGeometry(MarkerBrush, null, shape);
                    }
                }
            }
        }

        private static T Freeze<T>(T freezable) where T : Freezable
        {
            freezable.Freeze();
            return freezable;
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
