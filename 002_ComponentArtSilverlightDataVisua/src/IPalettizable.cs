using ComponentArt.Silverlight.DataVisualization.Data;

namespace ComponentArt.Silverlight.DataVisualization
{
    /// <summary>
    /// Palette is what the user sets; EffectivePalette is the one in actual use and may be a
    /// different instance.
    /// </summary>
    public interface IPalettizable
    {
        /// <summary>
        /// Gets/sets a user palette to use
        /// </summary>
        Palette Palette { get; set; }

        /// <summary>
        /// Gets/sets the palette the class actually uses (likely a clone of another)
        /// </summary>
        Palette EffectivePalette{ get; set; }
    }
}
