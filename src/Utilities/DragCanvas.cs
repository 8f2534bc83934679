using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace BelveNex.SMC.GUI.Utilities
{
    /// <summary>
    /// A Canvas whose children can be moved with the left mouse button while AllowDragging is
    /// true. A press that the child's own controls take (buttons, combo boxes, the resize grip)
    /// is left to them; any other press on the child becomes a drag once the pointer moves, so a
    /// click in place still reaches the child's own mouse handlers. A child is moved by its
    /// Canvas.Left and Canvas.Top and is kept at 0 or more, so it
    /// stays inside a surrounding ScrollViewer, which the canvas sizes to its children. The
    /// z-order of a child is changed with BringToFront and SendToBack.
    /// </summary>
    public class DragCanvas : Canvas
    {
        public static readonly DependencyProperty AllowDraggingProperty = DependencyProperty.Register("AllowDragging", typeof(bool), typeof(DragCanvas), new PropertyMetadata(false));

        private Point m_DragStart;
        private double m_StartLeft;
        private double m_StartTop;
        private bool m_IsDragging;

        public DragCanvas()
        {
            // A background makes the empty area hit-testable, for drops and clicks.
            Background = Brushes.Transparent;
        }

        public bool AllowDragging
        {
            get { return (bool)GetValue(AllowDraggingProperty); }
            set { SetValue(AllowDraggingProperty, value); }
        }

        /// <summary>
        /// The child under the left button, from a press its own controls leave to the canvas
        /// until the release; null otherwise.
        /// </summary>
        public UIElement ElementBeingDragged { get; private set; }

        /// <summary>
        /// The direct child of this canvas that holds the given element (or is it), or null.
        /// </summary>
        public UIElement FindCanvasChild(DependencyObject element)
        {
            while (element != null)
            {
                UIElement child = element as UIElement;
                if (child != null && Children.Contains(child))
                    return child;

                element = (element is Visual) ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            }
            return null;
        }

        /// <summary>
        /// Puts the child above all others.
        /// </summary>
        public void BringToFront(UIElement element)
        {
            UpdateZOrder(element, true);
        }

        /// <summary>
        /// Puts the child below all others.
        /// </summary>
        public void SendToBack(UIElement element)
        {
            UpdateZOrder(element, false);
        }

        private void UpdateZOrder(UIElement element, bool toFront)
        {
            if (element == null || !Children.Contains(element))
                return;

            // The other children keep their order; the element takes the top or bottom place.
            int index = 0;
            UIElement[] ordered = new UIElement[Children.Count];
            Children.CopyTo(ordered, 0);
            Array.Sort(ordered, (a, b) => GetZIndex(a).CompareTo(GetZIndex(b)));

            if (!toFront)
                SetZIndex(element, index++);
            foreach (UIElement child in ordered)
            {
                if (child != element)
                    SetZIndex(child, index++);
            }
            if (toFront)
                SetZIndex(element, index);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (!AllowDragging)
                return;

            UIElement child = FindCanvasChild(e.OriginalSource as DependencyObject);
            if (child == null)
                return;

            ElementBeingDragged = child;
            m_DragStart = e.GetPosition(this);
            m_StartLeft = double.IsNaN(GetLeft(child)) ? 0 : GetLeft(child);
            m_StartTop = double.IsNaN(GetTop(child)) ? 0 : GetTop(child);
            e.Handled = true;
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);
            if (ElementBeingDragged == null)
                return;

            Point position = e.GetPosition(this);
            if (!m_IsDragging)
            {
                if (e.LeftButton != MouseButtonState.Pressed)
                {
                    EndDrag();
                    return;
                }
                if (Math.Abs(position.X - m_DragStart.X) < SystemParameters.MinimumHorizontalDragDistance
                    && Math.Abs(position.Y - m_DragStart.Y) < SystemParameters.MinimumVerticalDragDistance)
                    return;

                m_IsDragging = CaptureMouse();
            }
            SetLeft(ElementBeingDragged, Math.Max(0, m_StartLeft + position.X - m_DragStart.X));
            SetTop(ElementBeingDragged, Math.Max(0, m_StartTop + position.Y - m_DragStart.Y));
            InvalidateMeasure();
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonUp(e);
            EndDrag();
        }

        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);
            EndDrag();
        }

        private void EndDrag()
        {
            if (ElementBeingDragged == null)
                return;

            ElementBeingDragged = null;
            m_IsDragging = false;
            if (IsMouseCaptured)
                ReleaseMouseCapture();
        }

        /// <summary>
        /// Measures as large as the children reach, so a surrounding ScrollViewer can scroll to
        /// all of them.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            base.MeasureOverride(constraint);

            Size extent = new Size();
            foreach (UIElement child in Children)
            {
                double left = GetLeft(child);
                double top = GetTop(child);
                extent.Width = Math.Max(extent.Width, (double.IsNaN(left) ? 0 : left) + child.DesiredSize.Width);
                extent.Height = Math.Max(extent.Height, (double.IsNaN(top) ? 0 : top) + child.DesiredSize.Height);
            }
            return extent;
        }
    }
}
