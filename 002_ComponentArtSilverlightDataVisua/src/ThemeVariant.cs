namespace ComponentArt.Silverlight.DataVisualization
{
    /// <summary>
    /// Theme variant
    /// </summary>
    public enum ThemeVariant
    {
        /// <summary>
        /// Standard is zero; IThemable uses null to mean no variant chosen.
        /// </summary>
        Standard,
        Accent
    }
}
