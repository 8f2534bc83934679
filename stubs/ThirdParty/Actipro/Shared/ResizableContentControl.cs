// Stand-in for Actipro Shared's ResizableContentControl: a ContentControl with a resize grip in
// its bottom-right corner that the user drags to set the control's width and height.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace ActiproSoftware.Windows.Controls
{
    public class ResizableContentControl : ContentControl
    {
        private const string GripPartName = "PART_ResizeGrip";

        public ResizableContentControl()
        {
            // The template is a local value here, so a Style's Template setter is overridden,
            // unlike Actipro's themed default style.
            Template = CreateTemplate();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            Thumb grip = GetTemplateChild(GripPartName) as Thumb;
            if (grip != null)
                grip.DragDelta += Grip_DragDelta;
        }

        private void Grip_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Each drag step adds the change to the actual size, with a floor of MinWidth or 20,
            // whichever is larger. For example, ActualWidth 100 dragged by -90 gives 20.
            Width = Math.Max(Math.Max(MinWidth, 20), ActualWidth + e.HorizontalChange);
            Height = Math.Max(Math.Max(MinHeight, 20), ActualHeight + e.VerticalChange);
        }

        private static ControlTemplate CreateTemplate()
        {
            FrameworkElementFactory gripLook = new FrameworkElementFactory(typeof(ResizeGrip));
            ControlTemplate gripTemplate = new ControlTemplate(typeof(Thumb)) { VisualTree = gripLook };

            FrameworkElementFactory grip = new FrameworkElementFactory(typeof(Thumb), GripPartName);
            grip.SetValue(Control.TemplateProperty, gripTemplate);
            grip.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Right);
            grip.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Bottom);
            grip.SetValue(FrameworkElement.CursorProperty, Cursors.SizeNWSE);
            grip.SetValue(Panel.ZIndexProperty, 100);

            FrameworkElementFactory presenter = new FrameworkElementFactory(typeof(ContentPresenter));

            FrameworkElementFactory root = new FrameworkElementFactory(typeof(Grid));
            root.SetValue(Panel.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            root.AppendChild(presenter);
            root.AppendChild(grip);

            return new ControlTemplate(typeof(ResizableContentControl)) { VisualTree = root };
        }
    }
}
