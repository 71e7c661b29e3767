using System;
using System.IO;
using System.Text;
using Ionic.Zlib;

namespace NORVATEC.AIMS.DigitalDashboard
{
    /// <summary>
    /// An image whose pixels are set one by one, handed on as a PNG: a screenshot of a page,
    /// saved as a picture or drawn into a PDF.
    /// </summary>
    public class EditableImage
    {
        private readonly byte[] m_aPixels;

        public EditableImage(int iWidth, int iHeight)
        {
            this.Width = iWidth;
            this.Height = iHeight;
            m_aPixels = new byte[iWidth * iHeight * 4];
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public void SetPixel(int x, int y, byte red, byte green, byte blue, byte alpha)
        {
            int iStart = (y * this.Width + x) * 4;
            m_aPixels[iStart] = red;
            m_aPixels[iStart + 1] = green;
            m_aPixels[iStart + 2] = blue;
            m_aPixels[iStart + 3] = alpha;
        }

        /// <summary>
        /// The image as a PNG of 8-bit RGBA pixels, read from its start.
        /// </summary>
        public Stream GetStream()
        {
            MemoryStream oStream = new MemoryStream();
            oStream.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);

            byte[] aHeader = new byte[13];
            WriteBigEndian(aHeader, 0, this.Width);
            WriteBigEndian(aHeader, 4, this.Height);
            aHeader[8] = 8;     // bits per channel
            aHeader[9] = 6;     // RGBA
            WriteChunk(oStream, "IHDR", aHeader);

            // Each row starts with filter type 0: the pixels as they are.
            byte[] aRows = new byte[this.Height * (this.Width * 4 + 1)];
            for (int y = 0; y < this.Height; y++)
            {
                Buffer.BlockCopy(m_aPixels, y * this.Width * 4, aRows, y * (this.Width * 4 + 1) + 1, this.Width * 4);
            }
            WriteChunk(oStream, "IDAT", ZlibStream.CompressBuffer(aRows));
            WriteChunk(oStream, "IEND", new byte[0]);

            oStream.Position = 0;
            return oStream;
        }

        private static void WriteChunk(Stream oStream, string sType, byte[] aData)
        {
            byte[] aLength = new byte[4];
            WriteBigEndian(aLength, 0, aData.Length);
            oStream.Write(aLength, 0, 4);

            byte[] aTyped = new byte[4 + aData.Length];
            Encoding.ASCII.GetBytes(sType, 0, 4, aTyped, 0);
            Buffer.BlockCopy(aData, 0, aTyped, 4, aData.Length);
            oStream.Write(aTyped, 0, aTyped.Length);

            byte[] aCrc = new byte[4];
            WriteBigEndian(aCrc, 0, new Ionic.Crc.CRC32().GetCrc32(new MemoryStream(aTyped)));
            oStream.Write(aCrc, 0, 4);
        }

        private static void WriteBigEndian(byte[] aBuffer, int iOffset, int iValue)
        {
            aBuffer[iOffset] = (byte)(iValue >> 24);
            aBuffer[iOffset + 1] = (byte)(iValue >> 16);
            aBuffer[iOffset + 2] = (byte)(iValue >> 8);
            aBuffer[iOffset + 3] = (byte)iValue;
        }
    }
}
