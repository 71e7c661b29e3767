using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ComponentArt.Silverlight.DataVisualization.Charting
{
    /// <summary>
    /// A point in single precision.
    /// </summary>
    internal struct PointF
    {
        internal PointF(float x, float y)
        {
            X = x;
            Y = y;
        }

        internal PointF(double x, double y)
            : this((float)x, (float)y)
        {
        }

        public float X;
        public float Y;

        internal float Distance(PointF other)
        {
            return (float)Math.Sqrt((X - other.X) * (X - other.X) + (Y - other.Y) * (Y - other.Y));
        }

        public static explicit operator PointF(Point point)
        {
            return new PointF(point.X, point.Y);
        }
    }

    /// <summary>
    /// A size, or a vector such as a surface normal, in single precision.
    /// </summary>
    internal struct SizeF
    {
        internal SizeF(float width, float height)
        {
            Width = width;
            Height = height;
        }

        internal SizeF(double width, double height)
            : this((float)width, (float)height)
        {
        }

        public float Width;
        public float Height;
    }

    /// <summary>
    /// A pixel being rasterized: its color and opacity, from 0 to 1, and the mask of its eight
    /// sub-pixel samples that shapes cover.
    /// </summary>
    internal struct Pixel
    {
        /// <summary>
        /// The positions of the eight samples in the pixel, from -0.5 to 0.5 of its side.
        /// </summary>
        internal static readonly float[] subPxlX = { -0.375f, 0.125f, -0.125f, 0.375f, -0.375f, 0.125f, -0.125f, 0.375f };
        internal static readonly float[] subPxlY = { -0.4375f, -0.3125f, -0.1875f, -0.0625f, 0.0625f, 0.1875f, 0.3125f, 0.4375f };

        /// <summary>
        /// The bit of each sample in the coverage mask.
        /// </summary>
        internal static readonly byte[] covMask = { 1, 2, 4, 8, 16, 32, 64, 128 };

        public float A;
        public float R;
        public float G;
        public float B;
        public byte C;
    }

    /// <summary>
    /// The pixels of a rasterized image.
    /// </summary>
    internal class PixelArray
    {
        private readonly Pixel[,] pixels;

        internal PixelArray(int nx, int ny)
        {
            pixels = new Pixel[nx, ny];
        }

        internal Pixel this[int x, int y]
        {
            get { return pixels[x, y]; }
        }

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
    }

    /// <summary>
    /// The light a surface reflects, by the direction of its normal: a template whose centre
    /// faces the viewer, brightest toward the upper left, where the light comes from.
    /// </summary>
    internal class LightModel
    {
        private const int Size = 65;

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

        /// <summary>
        /// The extra brightness, from -0.3 to 0.4, of a surface by its normal.
        /// </summary>
        internal float[,] LightMatrix { get; private set; }
    }
}
