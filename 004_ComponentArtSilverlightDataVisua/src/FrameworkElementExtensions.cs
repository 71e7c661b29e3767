/*
 * Tells whether an element's dependency property has a local value, a base value other than its
 * registered default, or a binding expression.
 */
using System;
using System.Windows;

namespace ComponentArt.Silverlight.DataVisualization.Gauges {
    internal static class FrameworkElementExtensions {

        internal static bool IsPropertySetOrHasBinding(
            this FrameworkElement f, DependencyProperty p)
        {
            
            return (f.ReadLocalValue(p) != DependencyProperty.UnsetValue) ||
                   (!object.Equals(f.GetAnimationBaseValue(p), p.GetMetadata(f.GetType()).DefaultValue)) ||
                   (f.GetBindingExpression(p) != null);
        }
    }
}
