// Stand-in for Actipro Gauge's digital gauge: the value in light digits on a dark panel (or in
// FontForeground on BackgroundBrush), right aligned in CharacterCount character cells, scaled to
// the space the gauge is given.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.Gauge.Primitives;

namespace ActiproSoftware.Windows.Controls.Gauge
{
    public class DigitalGauge : GaugeBase
    {
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(DigitalGauge),
                new PropertyMetadata(0d, (d, e) => ((DigitalGauge)d).RefreshText()));

        public static readonly DependencyProperty CharacterCountProperty =
            DependencyProperty.Register("CharacterCount", typeof(int), typeof(DigitalGauge),
                new PropertyMetadata(0, (d, e) => ((DigitalGauge)d).RefreshText()));

        public static readonly DependencyProperty BackgroundBrushProperty =
            DependencyProperty.Register("BackgroundBrush", typeof(Brush), typeof(DigitalGauge),
                new PropertyMetadata(null, (d, e) => ((DigitalGauge)d).m_Panel.Background = (Brush)e.NewValue ?? DarkPanelBrush));

        public static readonly DependencyProperty FontForegroundProperty =
            DependencyProperty.Register("FontForeground", typeof(Brush), typeof(DigitalGauge),
                new PropertyMetadata(null, (d, e) => ((DigitalGauge)d).m_Text.Foreground = (Brush)e.NewValue ?? Brushes.LimeGreen));

        private static readonly Brush DarkPanelBrush = new SolidColorBrush(Color.FromRgb(32, 32, 32));

        private readonly Border m_Panel;
        private readonly TextBlock m_Text = new TextBlock()
        {
            FontFamily = new FontFamily("Consolas"),
            FontSize = 24,
            Foreground = Brushes.LimeGreen,
        };

        public DigitalGauge()
        {
            m_Panel = new Border()
            {
                Background = DarkPanelBrush,
                CornerRadius = new CornerRadius(3),
                Padding = new Thickness(6, 2, 6, 2),
                Child = m_Text,
            };
            Root.Children.Add(new Viewbox() { Child = m_Panel });
            RefreshText();
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// The panel behind the digits; the dark panel when null.
        /// </summary>
        public Brush BackgroundBrush
        {
            get { return (Brush)GetValue(BackgroundBrushProperty); }
            set { SetValue(BackgroundBrushProperty, value); }
        }

        /// <summary>
        /// The digits; light green when null.
        /// </summary>
        public Brush FontForeground
        {
            get { return (Brush)GetValue(FontForegroundProperty); }
            set { SetValue(FontForegroundProperty, value); }
        }

        /// <summary>
        /// The number of character cells; 0 sizes the display to the value.
        /// </summary>
        public int CharacterCount
        {
            get { return (int)GetValue(CharacterCountProperty); }
            set { SetValue(CharacterCountProperty, value); }
        }

        /// <summary>
        /// The number of digit cells: another name for CharacterCount.
        /// </summary>
        public int DigitCount
        {
            get { return CharacterCount; }
            set { CharacterCount = value; }
        }

        private void RefreshText()
        {
            m_Text.Text = Value.ToString("0.##", CultureInfo.CurrentCulture).PadLeft(CharacterCount);
        }
    }
}
