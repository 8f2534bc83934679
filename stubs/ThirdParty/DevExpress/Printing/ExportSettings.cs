// Stand-in for DevExpress.Xpf.Printing.ExportSettings: an attached property that marks what an
// element of a printed detail is exported as. The stand-in has no exporter, so it only keeps the mark.
using System.Windows;

namespace DevExpress.Xpf.Printing
{
    public enum TargetType
    {
        None,
        Image,
    }

    public static class ExportSettings
    {
        public static readonly DependencyProperty TargetTypeProperty =
            DependencyProperty.RegisterAttached("TargetType", typeof(TargetType), typeof(ExportSettings),
                new PropertyMetadata(TargetType.None));

        public static TargetType GetTargetType(DependencyObject element)
        {
            return (TargetType)element.GetValue(TargetTypeProperty);
        }

        public static void SetTargetType(DependencyObject element, TargetType value)
        {
            element.SetValue(TargetTypeProperty, value);
        }
    }
}
