using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace BelveNex.SMC.GUI.Utilities
{
    /// <summary>
    /// Walks the element trees. Searches up start at the given element and climb the visual tree;
    /// where it ends (a popup's content, a text element) they continue along the logical tree, so
    /// an element inside a Popup finds the Popup and what holds it. Searches down visit the visual
    /// descendants depth first and never return the start element.
    /// </summary>
    public static class Helpers
    {
        /// <summary>
        /// The start element itself or its nearest ancestor that is of the given type (or derives
        /// from it); null when there is none. The start may be any object, such as
        /// MouseDevice.DirectlyOver; one that is no DependencyObject gives null.
        /// </summary>
        public static DependencyObject GetParentDependencyObjectFromVisualTree(object startObject, Type type)
        {
            DependencyObject current = startObject as DependencyObject;
            while (current != null)
            {
                if (type.IsInstanceOfType(current))
                    return current;

                current = GetParent(current);
            }
            return null;
        }

        /// <summary>
        /// The first visual descendant of the given type, or null.
        /// </summary>
        public static DependencyObject GetChildDependencyObjectFromVisualTree(DependencyObject startObject, Type type)
        {
            return FindChild(startObject, child => type.IsInstanceOfType(child));
        }

        /// <summary>
        /// Every visual descendant of the given type, in tree order.
        /// </summary>
        public static List<FrameworkElement> FindElementsOfType(DependencyObject startObject, Type type)
        {
            List<FrameworkElement> result = new List<FrameworkElement>();
            CollectChildren(startObject, type, result);
            return result;
        }

        /// <summary>
        /// The first visual descendant of the given type, or null.
        /// </summary>
        public static FrameworkElement FindElementOfType(DependencyObject startObject, Type type)
        {
            return FindChild(startObject, child => child is FrameworkElement && type.IsInstanceOfType(child)) as FrameworkElement;
        }

        /// <summary>
        /// The nearest ancestor of the given type, or null.
        /// </summary>
        public static FrameworkElement FindElementOfTypeUp(DependencyObject startObject, Type type)
        {
            if (startObject == null)
                return null;

            return GetParentDependencyObjectFromVisualTree(GetParent(startObject), type) as FrameworkElement;
        }

        /// <summary>
        /// The first visual descendant with the given Name, or null.
        /// </summary>
        public static FrameworkElement FindVisualElement(DependencyObject startObject, string name)
        {
            return FindChild(startObject, child => child is FrameworkElement && ((FrameworkElement)child).Name == name) as FrameworkElement;
        }

        private static DependencyObject GetParent(DependencyObject current)
        {
            // Popup content sits under a PopupRoot of its own, so it climbs to the Popup instead.
            FrameworkElement element = current as FrameworkElement;
            if (element != null && element.Parent is Popup)
                return element.Parent;

            DependencyObject parent = null;
            if (current is Visual || current is Visual3D)
                parent = VisualTreeHelper.GetParent(current);

            return parent ?? LogicalTreeHelper.GetParent(current);
        }

        private static DependencyObject FindChild(DependencyObject parent, Predicate<DependencyObject> match)
        {
            if (!(parent is Visual || parent is Visual3D))
                return null;

            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (match(child))
                    return child;

                DependencyObject found = FindChild(child, match);
                if (found != null)
                    return found;
            }
            return null;
        }

        private static void CollectChildren(DependencyObject parent, Type type, List<FrameworkElement> result)
        {
            if (!(parent is Visual || parent is Visual3D))
                return;

            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is FrameworkElement && type.IsInstanceOfType(child))
                    result.Add((FrameworkElement)child);

                CollectChildren(child, type, result);
            }
        }
    }
}
