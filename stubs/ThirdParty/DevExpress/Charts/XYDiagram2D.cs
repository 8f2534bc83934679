// Stand-in for DevExpress.Xpf.Charts.XYDiagram2D: draws its bar series on an argument axis and a
// value axis with grid lines, upright or, when Rotated, lying.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

namespace DevExpress.Xpf.Charts
{
    [ContentProperty("Series")]
    public class XYDiagram2D : FrameworkElement
    {
        public static readonly DependencyProperty RotatedProperty =
            DependencyProperty.Register("Rotated", typeof(bool), typeof(XYDiagram2D),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// The bar colours are fixed here, and each series takes one by its index in Series.
        /// DevExpress's ChartControl takes them from its Palette property instead.
        /// </summary>
        private static readonly Brush[] Palette = CreatePalette(
            Color.FromRgb(0x4C, 0xAF, 0x50), Color.FromRgb(0xE5, 0x39, 0x35), Color.FromRgb(0xFF, 0xA0, 0x00),
            Color.FromRgb(0x75, 0x75, 0x75), Color.FromRgb(0x1E, 0x88, 0xE5), Color.FromRgb(0x8E, 0x24, 0xAA));

        private const double FontSize = 11;
        private const double Gap = 6;

        private readonly ObservableCollection<BarSeries2D> seriesItems = new ObservableCollection<BarSeries2D>();
        private readonly List<BarSeries2D> attached = new List<BarSeries2D>();
        private double minimum;
        private double maximum;
        private Rect plot;

        public XYDiagram2D()
        {
            seriesItems.CollectionChanged += (sender, e) => AttachSeries();
        }

        public bool Rotated
        {
            get { return (bool)GetValue(RotatedProperty); }
            set { SetValue(RotatedProperty, value); }
        }

        public ObservableCollection<BarSeries2D> Series
        {
            get { return seriesItems; }
        }

        internal ChartControl Chart { get; set; }

        internal static Brush SeriesBrush(int index)
        {
            return Palette[Math.Max(0, index) % Palette.Length];
        }

        protected override int VisualChildrenCount
        {
            get { return attached.Count; }
        }

        protected override IEnumerator LogicalChildren
        {
            get { return attached.ToList().GetEnumerator(); }
        }

        protected override Visual GetVisualChild(int index)
        {
            return attached[index];
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // The series draw nothing themselves; they sit in the tree so their bindings resolve.
            foreach (BarSeries2D series in attached)
            {
                series.Measure(new Size());
            }
            return new Size();
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (BarSeries2D series in attached)
            {
                series.Arrange(new Rect());
            }
            return finalSize;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            List<BarSeries2D> sideBySide = Series.Where(s => s is BarSideBySideSeries2D).ToList();
            List<BarSeries2D> stacked = Series.Where(s => s is BarFullStackedSeries2D).ToList();
            Dictionary<BarSeries2D, List<KeyValuePair<string, double>>> points = Series.ToDictionary(s => s, s => s.GetPoints());
            List<string> arguments = points.Values.SelectMany(p => p.Select(x => x.Key)).Distinct().ToList();
            if (arguments.Count == 0 || RenderSize.Width < 4 * Gap || RenderSize.Height < 4 * Gap)
            {
                return;
            }

            // Value range: side-by-side values from zero (or below, for negatives), full-stacked
            // shares from 0 to 1, widened to whole steps.
            List<double> values = sideBySide.SelectMany(s => points[s].Select(p => p.Value)).ToList();
            // The value range is always worked out from the data here: it starts at zero, or lower
            // for negative values, and is widened to whole steps. DevExpress's XYDiagram2D
            // configures its axes through its AxisX and AxisY properties, which this class does
            // not have.
            minimum = Math.Min(0, values.DefaultIfEmpty(0).Min());
            maximum = Math.Max(stacked.Count > 0 ? 1 : 0, values.DefaultIfEmpty(0).Max());
            if (maximum <= minimum)
            {
                maximum = minimum + 1;
            }
            double step = NiceStep((maximum - minimum) / 5);
            minimum = Math.Floor(minimum / step) * step;
            maximum = Math.Ceiling(maximum / step) * step;
            bool percent = sideBySide.Count == 0;

            List<double> ticks = new List<double>();
            for (double tick = minimum; tick <= maximum + step / 2; tick += step)
            {
                ticks.Add(tick);
            }
            List<FormattedText> tickTexts = ticks.Select(t => CreateText(FormatValue(t, percent), Brushes.Black)).ToList();
            double tickTextWidth = tickTexts.Max(t => t.Width);
            double textHeight = tickTexts[0].Height;

            // The plot leaves room for the value labels and the argument labels beside its axes.
            if (!Rotated)
            {
                plot = new Rect(tickTextWidth + 2 * Gap, Gap, 0, 0);
                plot.Width = Math.Max(1, RenderSize.Width - plot.Left - Gap);
                plot.Height = Math.Max(1, RenderSize.Height - 2 * Gap - textHeight - Gap);
            }
            else
            {
                double argumentWidth = Math.Min(RenderSize.Width / 3, arguments.Max(a => CreateText(a, Brushes.Black).Width));
                plot = new Rect(argumentWidth + 2 * Gap, Gap, 0, 0);
                plot.Width = Math.Max(1, RenderSize.Width - plot.Left - Gap - tickTextWidth / 2);
                plot.Height = Math.Max(1, RenderSize.Height - 2 * Gap - textHeight - Gap);
            }

            Pen gridPen = new Pen(Brushes.Gainsboro, 1);
            Pen axisPen = new Pen(Brushes.Gray, 1);
            for (int i = 0; i < ticks.Count; i++)
            {
                double position = ValuePosition(ticks[i]);
                FormattedText text = tickTexts[i];
                if (!Rotated)
                {
                    drawingContext.DrawLine(gridPen, new Point(plot.Left, position), new Point(plot.Right, position));
                    drawingContext.DrawText(text, new Point(plot.Left - Gap - text.Width, position - text.Height / 2));
                }
                else
                {
                    drawingContext.DrawLine(gridPen, new Point(position, plot.Top), new Point(position, plot.Bottom));
                    drawingContext.DrawText(text, new Point(position - text.Width / 2, plot.Bottom + Gap));
                }
            }
            drawingContext.DrawLine(axisPen, plot.TopLeft, plot.BottomLeft);
            drawingContext.DrawLine(axisPen, plot.BottomLeft, plot.BottomRight);

            // Each argument has a slot; its bars share 80% of it, one place per side-by-side series
            // and one for the full-stacked bar.
            double slot = (Rotated ? plot.Height : plot.Width) / arguments.Count;
            double groupLength = slot * 0.8;
            int places = sideBySide.Count + (stacked.Count > 0 ? 1 : 0);
            double barLength = groupLength / places;

            for (int a = 0; a < arguments.Count; a++)
            {
                string argument = arguments[a];
                double slotStart = (Rotated ? plot.Top : plot.Left) + a * slot;
                DrawArgumentLabel(drawingContext, argument, slotStart, slot);

                double start = slotStart + (slot - groupLength) / 2;
                int place = 0;
                foreach (BarSeries2D series in sideBySide)
                {
                    double value;
                    if (TryGetValue(points[series], argument, out value))
                    {
                        Rect bar = BarRect(start + place * barLength, barLength, Math.Max(0, minimum), value);
                        DrawBar(drawingContext, series, bar);
                        if (series.LabelsVisibility)
                        {
                            DrawBarLabel(drawingContext, FormatValue(value, false), bar, value >= 0, series.LabelPosition);
                        }
                    }
                    place++;
                }

                if (stacked.Count > 0)
                {
                    double total = stacked.Sum(s => { double v; return TryGetValue(points[s], argument, out v) ? Math.Max(0, v) : 0; });
                    double from = 0;
                    foreach (BarSeries2D series in stacked)
                    {
                        double value;
                        if (total <= 0 || !TryGetValue(points[series], argument, out value) || value <= 0)
                        {
                            continue;
                        }
                        double share = value / total;
                        Rect bar = BarRect(start + place * barLength, barLength, from, from + share);
                        DrawBar(drawingContext, series, bar);
                        if (series.LabelsVisibility)
                        {
                            FormattedText text = CreateText(FormatValue(share, true), Brushes.White);
                            if (text.Width < bar.Width && text.Height < bar.Height)
                            {
                                drawingContext.DrawText(text, new Point(bar.Left + (bar.Width - text.Width) / 2, bar.Top + (bar.Height - text.Height) / 2));
                            }
                        }
                        from += share;
                    }
                }
            }
        }

        private void AttachSeries()
        {
            foreach (BarSeries2D series in attached)
            {
                series.Diagram = null;
                RemoveVisualChild(series);
                RemoveLogicalChild(series);
            }
            attached.Clear();
            foreach (BarSeries2D series in Series)
            {
                attached.Add(series);
                AddLogicalChild(series);
                AddVisualChild(series);
                series.Diagram = this;
            }
            InvalidateMeasure();
            if (Chart != null)
            {
                Chart.OnSeriesChanged();
            }
            else
            {
                InvalidateVisual();
            }
        }

        /// <summary>
        /// Where a value lies on the value axis: a y going up, or an x going right when rotated.
        /// </summary>
        private double ValuePosition(double value)
        {
            double fraction = (value - minimum) / (maximum - minimum);
            return Rotated ? plot.Left + fraction * plot.Width : plot.Bottom - fraction * plot.Height;
        }

        private Rect BarRect(double start, double length, double from, double to)
        {
            double a = ValuePosition(from);
            double b = ValuePosition(to);
            if (Rotated)
            {
                return new Rect(Math.Min(a, b), start, Math.Abs(b - a), length);
            }
            return new Rect(start, Math.Min(a, b), length, Math.Abs(b - a));
        }

        private void DrawArgumentLabel(DrawingContext drawingContext, string argument, double slotStart, double slot)
        {
            FormattedText text = CreateText(argument, Brushes.Black);
            if (!Rotated)
            {
                text.MaxTextWidth = Math.Max(1, slot - 2);
                text.MaxLineCount = 1;
                text.Trimming = TextTrimming.CharacterEllipsis;
                drawingContext.DrawText(text, new Point(slotStart + (slot - text.Width) / 2, plot.Bottom + Gap));
            }
            else
            {
                text.MaxTextWidth = Math.Max(1, plot.Left - 2 * Gap);
                text.MaxLineCount = 1;
                text.Trimming = TextTrimming.CharacterEllipsis;
                drawingContext.DrawText(text, new Point(plot.Left - Gap - text.Width, slotStart + (slot - text.Height) / 2));
            }
        }

        /// <summary>
        /// Fills a bar as the series' model says: Bordered outlines it, Flat pales it, Gradient
        /// shades it from white, Glass puts a sheen on its first half, Simple just fills it.
        /// </summary>
        private void DrawBar(DrawingContext drawingContext, BarSeries2D series, Rect bar)
        {
            Brush brush = SeriesBrush(Series.IndexOf(series));
            Color color = ((SolidColorBrush)brush).Color;
            switch (series.Model == null ? null : series.Model.ToString())
            {
                case "Bordered":
                    drawingContext.DrawRectangle(brush, new Pen(Brushes.Black, 1), bar);
                    break;
                case "Flat":
                    drawingContext.DrawRectangle(new SolidColorBrush(Color.FromArgb(0x99, color.R, color.G, color.B)), null, bar);
                    break;
                case "Gradient":
                    drawingContext.DrawRectangle(new LinearGradientBrush(Colors.White, color, Rotated ? 0 : 90), null, bar);
                    break;
                case "Glass":
                    drawingContext.DrawRectangle(brush, null, bar);
                    drawingContext.DrawRectangle(new SolidColorBrush(Color.FromArgb(0x60, 0xFF, 0xFF, 0xFF)), null,
                        Rotated ? new Rect(bar.X, bar.Y, bar.Width, bar.Height / 2) : new Rect(bar.X, bar.Y, bar.Width / 2, bar.Height));
                    break;
                default:
                    drawingContext.DrawRectangle(brush, null, bar);
                    break;
            }
        }

        /// <summary>
        /// Puts a value just past the end of its bar (Outside), just within it (Inside) or in its
        /// middle (Center).
        /// </summary>
        private void DrawBarLabel(DrawingContext drawingContext, string label, Rect bar, bool positive, Bar2DLabelPosition position)
        {
            FormattedText text = CreateText(label, position == Bar2DLabelPosition.Outside ? Brushes.Black : Brushes.White);
            Point origin;
            if (!Rotated)
            {
                double top = bar.Top + (bar.Height - text.Height) / 2;
                if (position == Bar2DLabelPosition.Outside)
                {
                    top = positive ? bar.Top - text.Height - 1 : bar.Bottom + 1;
                }
                else if (position == Bar2DLabelPosition.Inside)
                {
                    top = positive ? bar.Top + 1 : bar.Bottom - text.Height - 1;
                }
                origin = new Point(bar.Left + (bar.Width - text.Width) / 2, top);
            }
            else
            {
                double left = bar.Left + (bar.Width - text.Width) / 2;
                if (position == Bar2DLabelPosition.Outside)
                {
                    left = positive ? bar.Right + 2 : bar.Left - text.Width - 2;
                }
                else if (position == Bar2DLabelPosition.Inside)
                {
                    left = positive ? bar.Right - text.Width - 2 : bar.Left + 2;
                }
                origin = new Point(left, bar.Top + (bar.Height - text.Height) / 2);
            }
            drawingContext.DrawText(text, origin);
        }

        private FormattedText CreateText(string text, Brush brush)
        {
            return new FormattedText(text ?? string.Empty, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface(SystemFonts.MessageFontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal),
                FontSize, brush, VisualTreeHelper.GetDpi(this).PixelsPerDip);
        }

        private static string FormatValue(double value, bool percent)
        {
            return percent ? value.ToString("P0", CultureInfo.CurrentCulture) : value.ToString("0.###", CultureInfo.CurrentCulture);
        }

        private static bool TryGetValue(List<KeyValuePair<string, double>> points, string argument, out double value)
        {
            int index = points.FindIndex(p => p.Key == argument);
            value = index < 0 ? 0 : points[index].Value;
            return index >= 0;
        }

        /// <summary>
        /// A step of 1, 2 or 5 times a power of ten, at least the rough step given.
        /// </summary>
        private static double NiceStep(double roughStep)
        {
            double power = Math.Pow(10, Math.Floor(Math.Log10(roughStep)));
            double fraction = roughStep / power;
            double nice = fraction <= 1 ? 1 : fraction <= 2 ? 2 : fraction <= 5 ? 5 : 10;
            return nice * power;
        }

        private static Brush[] CreatePalette(params Color[] colors)
        {
            return colors.Select(c =>
            {
                SolidColorBrush brush = new SolidColorBrush(c);
                brush.Freeze();
                return (Brush)brush;
            }).ToArray();
        }
    }
}
