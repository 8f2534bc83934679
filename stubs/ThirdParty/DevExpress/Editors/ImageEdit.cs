// Stand-in for DevExpress.Xpf.Editors.ImageEdit: shows an image, framed by a border except in
// printing mode.
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DevExpress.Xpf.Editors
{
    /// <summary>
    /// DevExpress's ImageEdit is an editor whose menu lets the user load, paste, cut and save an
    /// image. This stub only displays Source and offers no editing or menu.
    /// </summary>
    public class ImageEdit : FrameworkElement
    {
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(ImageSource), typeof(ImageEdit),
                new PropertyMetadata(null, (d, e) => ((ImageEdit)d).image.Source = (ImageSource)e.NewValue));

        public static readonly DependencyProperty StretchProperty =
            DependencyProperty.Register("Stretch", typeof(Stretch), typeof(ImageEdit),
                new PropertyMetadata(Stretch.Uniform, (d, e) => ((ImageEdit)d).image.Stretch = (Stretch)e.NewValue));

        public static readonly DependencyProperty IsPrintingModeProperty =
            DependencyProperty.Register("IsPrintingMode", typeof(bool), typeof(ImageEdit),
                new PropertyMetadata(false, (d, e) => ((ImageEdit)d).UpdateFrame()));

        private readonly Border frame = new Border();
        private readonly Image image = new Image();

        public ImageEdit()
        {
            image.Stretch = Stretch;
            frame.Child = image;
            UpdateFrame();
            AddLogicalChild(frame);
            AddVisualChild(frame);
        }

        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public Stretch Stretch
        {
            get { return (Stretch)GetValue(StretchProperty); }
            set { SetValue(StretchProperty, value); }
        }

        public bool IsPrintingMode
        {
            get { return (bool)GetValue(IsPrintingModeProperty); }
            set { SetValue(IsPrintingModeProperty, value); }
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override IEnumerator LogicalChildren
        {
            get { return new object[] { frame }.GetEnumerator(); }
        }

        protected override Visual GetVisualChild(int index)
        {
            return frame;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            frame.Measure(availableSize);
            return frame.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            frame.Arrange(new Rect(finalSize));
            return finalSize;
        }

        private void UpdateFrame()
        {
            frame.BorderThickness = new Thickness(IsPrintingMode ? 0 : 1);
            frame.BorderBrush = SystemColors.ControlDarkBrush;
        }
    }
}
