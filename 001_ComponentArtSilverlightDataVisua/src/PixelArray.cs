using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// The pixels of a rasterized image.
    /// </summary>
    internal class PixelArray
    {
        #region Fields

        private readonly Pixel[,] pixels;

        #endregion

        #region Constructor

        internal PixelArray(int nx, int ny)
        {
            pixels = new Pixel[nx, ny];
        }

        #endregion

        #region Properties

        internal Pixel this[int x, int y]
        {
            get { return pixels[x, y]; }
        }

        #endregion

        #region Internal methods

        internal void Clear()
        {
            Array.Clear(pixels, 0, pixels.Length);
        }

        internal void Assign(int x, int y, Pixel pixel)
        {
            if (Inside(x, y))
                pixels[x, y] = pixel;
        }

        /// <summary>
        /// Lays the color over the pixel in the samples the mask covers, as far as they are not
        /// covered yet, so that edges shared by two shapes are not blended twice.
        /// </summary>
        internal void CoverBy(int x, int y, float a, float r, float g, float b, byte coverageMask)
        {
            if (!Inside(x, y) || coverageMask == 0)
                return;
            Pixel pixel = pixels[x, y];
            float share = a * Samples(coverageMask) / 8f;
            pixel.R = pixel.R * (1 - share) + Math.Min(1f, r) * share;
            pixel.G = pixel.G * (1 - share) + Math.Min(1f, g) * share;
            pixel.B = pixel.B * (1 - share) + Math.Min(1f, b) * share;
            pixel.A = pixel.A + (1 - pixel.A) * share;
            pixel.C |= coverageMask;
            pixels[x, y] = pixel;
        }

        /// <summary>
        /// Lays another image of the same size over this one.
        /// </summary>
        internal void Ovelay(PixelArray other)
        {
            int nx = Math.Min(pixels.GetLength(0), other.pixels.GetLength(0));
            int ny = Math.Min(pixels.GetLength(1), other.pixels.GetLength(1));
            for (int x = 0; x < nx; x++)
            {
                for (int y = 0; y < ny; y++)
                {
                    Pixel p = other.pixels[x, y];
                    if (p.C != 0)
                        CoverBy(x, y, p.A, p.R, p.G, p.B, p.C);
                }
            }
        }

        /// <summary>
        /// The image as a bitmap; invertY takes the first row as the bottom one.
        /// </summary>
        internal WriteableBitmap GetBitmap(bool invertY)
        {
            int nx = pixels.GetLength(0);
            int ny = pixels.GetLength(1);
            int[] argb = new int[nx * ny];
            for (int y = 0; y < ny; y++)
            {
                int row = invertY ? ny - 1 - y : y;
                for (int x = 0; x < nx; x++)
                {
                    Pixel p = pixels[x, y];
                    // Premultiplied, as the bitmap's format is.
                    argb[row * nx + x] = (Byte(p.A) << 24) | (Byte(p.R * p.A) << 16) | (Byte(p.G * p.A) << 8) | Byte(p.B * p.A);
                }
            }
            WriteableBitmap bitmap = new WriteableBitmap(nx, ny, 96, 96, PixelFormats.Pbgra32, null);
            bitmap.WritePixels(new Int32Rect(0, 0, nx, ny), argb, nx * 4, 0);
            return bitmap;
        }

        #endregion

        #region Private methods

        private bool Inside(int x, int y)
        {
            return x >= 0 && y >= 0 && x < pixels.GetLength(0) && y < pixels.GetLength(1);
        }

        private static int Samples(byte mask)
        {
            int count = 0;
            for (; mask != 0; mask >>= 1)
                count += mask & 1;
            return count;
        }

        private static int Byte(float value)
        {
            return (int)(Math.Max(0f, Math.Min(1f, value)) * 255 + 0.5f);
        }

        #endregion
    }
}
