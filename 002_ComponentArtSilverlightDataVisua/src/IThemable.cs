using System;

namespace ComponentArt.Silverlight.DataVisualization
{
    /// <summary>
    /// Interface implemented by components or objects that
    /// can be rendered by themes.
    /// </summary>
    public interface IThemable
    {
        /// <summary>
        /// Gets/sets the name of the Theme to use.  If the theme is not present the default theme is used.
        /// </summary>
        string Theme { get; set; }

        /// <summary>
        /// Gets/sets the optional theme variant.  There
        /// are two theme variants (Standard and Accent).
        /// </summary>
        Nullable<ThemeVariant> ThemeVariant { get; set; }
    }
}
