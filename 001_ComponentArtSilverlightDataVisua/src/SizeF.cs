namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// A size, or a vector such as a surface normal, in single precision.
    /// </summary>
    internal struct SizeF
    {
        #region Constructors

        internal SizeF(float width, float height)
        {
            Width = width;
            Height = height;
        }

        internal SizeF(double width, double height)
            : this((float)width, (float)height)
        {
        }

        #endregion

        #region Fields

        public float Width;
        public float Height;

        #endregion
    }
}
