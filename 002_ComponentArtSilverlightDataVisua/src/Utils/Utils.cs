using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace ComponentArt.Silverlight.DataVisualization.Utils
{
    /// <summary>
    /// These methods forward straight to DependencyProperty and add no behavior of their own.
    /// </summary>
    public static class DependencyPropertyHelper
    {
        /// <summary>
        /// Registers a dependency property by calling the default implementation.
        /// </summary>
        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            return DependencyProperty.Register(name, propertyType, ownerType, typeMetadata);
        }

        /// <summary>
        /// Registers an attached dependency property by calling the default implementation.
        /// </summary>
        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
        {
            return DependencyProperty.RegisterAttached(name, propertyType, ownerType, defaultMetadata);
        }

        /// <summary>
        /// This method will call Type.GetType(string) on the type strings.
        /// Use the other Register that takes a type rather than a string and call typeof() instead.
        /// </summary>
        public static DependencyProperty Register(string name, string propertyTypeName, string ownerTypeName, PropertyMetadata typeMetadata)
        {
            // Type.GetType returns null for a name it cannot resolve, and that null is passed on
            // to Register. An assembly-unqualified name is looked up only in the calling assembly
            // and mscorlib.
            return DependencyProperty.Register(name, Type.GetType(propertyTypeName), Type.GetType(ownerTypeName), typeMetadata);
        }

        /// <summary>
        /// This method will call Type.GetType(string) on the type strings.
        /// Use the other RegisterAttached that takes a type rather than a string and call typeof() instead.
        /// </summary>
        public static DependencyProperty RegisterAttached(string name, string propertyTypeName, string ownerTypeName, PropertyMetadata typeMetadata)
        {
            return DependencyProperty.RegisterAttached(name, Type.GetType(propertyTypeName), Type.GetType(ownerTypeName), typeMetadata);
        }
    }
    
    public static class ThicknessHelper
    {
        /// <summary>
        /// All four sides are 0.
        /// </summary>
        public static Thickness NewThickness()
        {
            return new Thickness();
        }
        /// <summary>
        /// Create a new Thickness with the same thickness applied to each side of the thickness.
        /// </summary>
        /// <param name="t">The size to apply to each side of the Thickness</param>
        /// <returns>The new Thickness</returns>
        public static Thickness NewThickness(double t)
        {
            return new Thickness(t);
        }

        /// <summary>
        /// Create a new Thickness with seperate sizes for each side.
        /// </summary>
        public static Thickness NewThickness(double left, double top, double right, double bottom)
        {
            // Each side is set independently. Values are not checked, so negative sides pass
            // through unchanged.
            return new Thickness() { Left = left, Top = top, Right = right, Bottom = bottom }; 
        }
    }

}
