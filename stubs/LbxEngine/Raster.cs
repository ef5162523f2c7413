// Stands in for the native engine's renderer output: a software ARGB buffer that the engine draws
// into, written out as a PNG image.
using System;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace lbxcore
{
    public class Raster
    {
        public readonly int Width, Height;
        public readonly int[] Pixels;

        public Raster(int width, int height, int backColor)
        {
            Width = width;
            Height = height;
            Pixels = new int[width * height];
            Array.Fill(Pixels, backColor);
        }

        public void Fill(Rectangle r, int argb)
        {
            r.Intersect(new Rectangle(0, 0, Width, Height));
            for (int y = r.Top; y < r.Bottom; y++) Array.Fill(Pixels, argb, y * Width + r.Left, r.Width);
        }

        public void Frame(Rectangle r, int argb)
        {
            Fill(new Rectangle(r.X, r.Y, r.Width, 1), argb);
            Fill(new Rectangle(r.X, r.Bottom - 1, r.Width, 1), argb);
            Fill(new Rectangle(r.X, r.Y, 1, r.Height), argb);
            Fill(new Rectangle(r.Right - 1, r.Y, 1, r.Height), argb);
        }

        /// <summary>RGBA PNG, one zlib-compressed IDAT chunk.</summary>
        public byte[] ToPng()
        {
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
            {
                var row = new byte[1 + Width * 4];
                for (int y = 0; y < Height; y++)
                {
                    for (int x = 0; x < Width; x++)
                    {
                        int c = Pixels[y * Width + x];
                        row[1 + x * 4] = (byte)(c >> 16); row[2 + x * 4] = (byte)(c >> 8); row[3 + x * 4] = (byte)c; row[4 + x * 4] = (byte)(c >> 24);
                    }
                    z.Write(row);
                }
            }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new byte[13];
            BigEndian(header, 0, Width); BigEndian(header, 4, Height);
            header[8] = 8; header[9] = 6;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void BigEndian(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            BigEndian(head, 0, data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            s.Write(head);
            s.Write(data);
            uint crc = 0xFFFFFFFF;
            foreach (var part in new[] { head[4..], data })
                foreach (byte b in part)
                {
                    crc ^= b;
                    for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            var tail = new byte[4];
            BigEndian(tail, 0, (int)~crc);
            s.Write(tail);
        }
    }
}
