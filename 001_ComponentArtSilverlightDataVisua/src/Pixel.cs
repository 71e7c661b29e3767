namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// A pixel being rasterized: its color and opacity, from 0 to 1, and the mask of its eight
    /// sub-pixel samples that shapes cover.
    /// </summary>
    internal struct Pixel
    {
        #region Sub-pixel samples

        /// <summary>
        /// The positions of the eight samples in the pixel, from -0.5 to 0.5 of its side.
        /// </summary>
        internal static readonly float[] subPxlX = { -0.375f, 0.125f, -0.125f, 0.375f, -0.375f, 0.125f, -0.125f, 0.375f };
        internal static readonly float[] subPxlY = { -0.4375f, -0.3125f, -0.1875f, -0.0625f, 0.0625f, 0.1875f, 0.3125f, 0.4375f };

        /// <summary>
        /// The bit of each sample in the coverage mask.
        /// </summary>
        internal static readonly byte[] covMask = { 1, 2, 4, 8, 16, 32, 64, 128 };

        #endregion

        #region Fields

        public float A;
        public float R;
        public float G;
        public float B;
        public byte C;

        #endregion
    }
}
