using System;
using System.Windows;

namespace ComponentArt.Silverlight.DataVisualization.Gauges {
    internal static class FrameworkElementExtensions {

        /// <summary>
        /// True when the property has a local value, an animated or coerced value that differs from
        /// its type's default, or a binding.
        /// </summary>
        internal static bool IsPropertySetOrHasBinding(
            this FrameworkElement f, DependencyProperty p)
        {
            
            return (f.ReadLocalValue(p) != DependencyProperty.UnsetValue) ||
                   (!object.Equals(f.GetAnimationBaseValue(p), p.GetMetadata(f.GetType()).DefaultValue)) ||
                   (f.GetBindingExpression(p) != null);
        }

        /// <summary>
        /// Takes the element out of its panel, so that another can take it.
        /// </summary>
        internal static void DetachFromVisualTree(this FrameworkElement f)
        {
            System.Windows.Controls.Panel parent = f.Parent as System.Windows.Controls.Panel;
            if (parent != null)
                parent.Children.Remove(f);
        }
    }
}
