using System;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// The light a surface reflects, by the direction of its normal: a template whose centre
    /// faces the viewer, brightest toward the upper left, where the light comes from.
    /// </summary>
    internal class LightModel
    {
        #region Fields

        private const int Size = 65;

        #endregion

        #region Constructor

        internal LightModel()
        {
            LightMatrix = new float[Size, Size];
            float center = (Size - 1) / 2f;
            for (int x = 0; x < Size; x++)
            {
                for (int y = 0; y < Size; y++)
                {
                    // The normal's X and Y, from -1 to 1; the light comes from (-0.4, -0.4).
                    float nx = (x - center) / center;
                    float ny = (y - center) / center;
                    float distance = (float)Math.Sqrt((nx + 0.4f) * (nx + 0.4f) + (ny + 0.4f) * (ny + 0.4f));
                    LightMatrix[x, y] = Math.Max(-0.3f, 0.4f - distance * 0.5f);
                }
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The extra brightness, from -0.3 to 0.4, of a surface by its normal.
        /// </summary>
        internal float[,] LightMatrix { get; private set; }

        #endregion
    }
}
