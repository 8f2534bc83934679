// Stand-in for Actipro Gauge's digital gauge: the value in light digits on a dark panel, right
// aligned in CharacterCount character cells, scaled to the space the gauge is given.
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

        private readonly TextBlock m_Text = new TextBlock()
        {
            FontFamily = new FontFamily("Consolas"),
            FontSize = 24,
            Foreground = Brushes.LimeGreen,
        };

        public DigitalGauge()
        {
            Border panel = new Border()
            {
                Background = new SolidColorBrush(Color.FromRgb(32, 32, 32)),
                CornerRadius = new CornerRadius(3),
                Padding = new Thickness(6, 2, 6, 2),
                Child = m_Text,
            };
            Root.Children.Add(new Viewbox() { Child = panel });
            RefreshText();
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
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
