// Stand-in for DevExpress.Xpf.Charts.Legend: lists the chart's series by name beside the colour of
// their bars.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace DevExpress.Xpf.Charts
{
    public class Legend : FrameworkElement
    {
        private const double Padding = 6;
        private const double Swatch = 12;
        private const double LineHeight = 18;

        internal ChartControl Chart { get; set; }

        private List<BarSeries2D> Series
        {
            get
            {
                if (Chart == null || Chart.Diagram == null)
                {
                    return new List<BarSeries2D>();
                }
                return Chart.Diagram.Series.ToList();
            }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            List<BarSeries2D> series = Series;
            if (series.Count == 0)
            {
                return new Size();
            }
            double textWidth = series.Max(s => CreateText(s.DisplayName).WidthIncludingTrailingWhitespace);
            return new Size(2 * Padding + Swatch + Padding + textWidth, 2 * Padding + series.Count * LineHeight);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            List<BarSeries2D> series = Series;
            if (series.Count == 0)
            {
                return;
            }
            drawingContext.DrawRectangle(Brushes.White, new Pen(Brushes.Gray, 1), new Rect(RenderSize));
            for (int i = 0; i < series.Count; i++)
            {
                double top = Padding + i * LineHeight;
                drawingContext.DrawRectangle(XYDiagram2D.SeriesBrush(Chart.Diagram.Series.IndexOf(series[i])), null,
                    new Rect(Padding, top + (LineHeight - Swatch) / 2, Swatch, Swatch));
                FormattedText text = CreateText(series[i].DisplayName);
                drawingContext.DrawText(text, new Point(2 * Padding + Swatch, top + (LineHeight - text.Height) / 2));
            }
        }

        private FormattedText CreateText(string text)
        {
            return new FormattedText(text ?? string.Empty, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface(SystemFonts.MessageFontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal),
                11, Brushes.Black, VisualTreeHelper.GetDpi(this).PixelsPerDip);
        }
    }
}
