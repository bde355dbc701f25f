// Part of the engine stand-in: a small PNG codec for Texture2D (EncodeToPNG, LoadImage, the .png
// asset) over System.IO.Compression: zlib framing (header, raw Deflate, Adler-32) and chunk CRCs.
// Decodes non-interlaced 8- and 16-bit greyscale, RGB, palette, grey+alpha and RGBA images (and
// 1/2/4-bit greyscale and palette); encodes 8-bit RGBA, or RGB for RGB24 textures.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    internal static class PngCodec
    {
        static readonly byte[] s_Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
        static uint[] s_CrcTable;

        /// <summary>
        /// Every texture is written as 8-bit samples, RGB only for RGB24 and RGBA for all other
        /// formats, with filter type 0 on each row and the whole image in one IDAT chunk; rows go
        /// out top row first, so the bottom-first pixel array is read from its last row.
        /// </summary>
        public static byte[] Encode(Texture2D tex)
        {
            int w = tex.width, h = tex.height;
            bool rgb = tex.format == TextureFormat.RGB24;
            int bpp = rgb ? 3 : 4;
            Color32[] px = tex.m_Pixels;
            byte[] raw = new byte[(w * bpp + 1) * h];
            int o = 0;
            for (int y = h - 1; y >= 0; y--)
            {
                raw[o++] = 0;
                for (int x = 0; x < w; x++)
                {
                    Color32 c = px[y * w + x];
                    raw[o++] = c.r;
                    raw[o++] = c.g;
                    raw[o++] = c.b;
                    if (!rgb) raw[o++] = c.a;
                }
            }
            MemoryStream png = new MemoryStream();
            png.Write(s_Signature, 0, 8);
            byte[] ihdr = new byte[13];
            PutInt(ihdr, 0, w);
            PutInt(ihdr, 4, h);
            ihdr[8] = 8;
            ihdr[9] = (byte)(rgb ? 2 : 6);
            WriteChunk(png, "IHDR", ihdr);
            WriteChunk(png, "IDAT", ZlibCompress(raw));
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        // Pixels bottom row first, or null if the data is not a PNG this codec reads.
        public static Color32[] Decode(byte[] data, out int width, out int height)
        {
            width = height = 0;
            try
            {
                return DecodeChecked(data, out width, out height);
            }
            catch (Exception)
            {
                return null;
            }
        }

        static Color32[] DecodeChecked(byte[] data, out int w, out int h)
        {
            w = h = 0;
            if (data == null || data.Length < 8) return null;
            for (int i = 0; i < 8; i++)
            {
                if (data[i] != s_Signature[i]) return null;
            }
            int depth = 0, colorType = 0, interlace = 0;
            byte[] palette = null, trns = null;
            MemoryStream idat = new MemoryStream();
            int p = 8;
            while (p + 8 <= data.Length)
            {
                int len = GetInt(data, p);
                string type = Encoding.ASCII.GetString(data, p + 4, 4);
                int body = p + 8;
                if (len < 0 || body + len + 4 > data.Length) return null;
                if (Crc(data, p + 4, len + 4) != (uint)GetInt(data, body + len)) return null;
                switch (type)
                {
                    case "IHDR":
                        w = GetInt(data, body);
                        h = GetInt(data, body + 4);
                        depth = data[body + 8];
                        colorType = data[body + 9];
                        interlace = data[body + 12];
                        break;
                    case "PLTE":
                        palette = Slice(data, body, len);
                        break;
                    // tRNS is applied only to palette images in ReadPixel; for greyscale and RGB
                    // images the transparent colour key that the PNG standard gives this chunk is
                    // ignored, so their pixels stay opaque.
                    case "tRNS":
                        trns = Slice(data, body, len);
                        break;
                    case "IDAT":
                        idat.Write(data, body, len);
                        break;
                }
                p = body + len + 4;
                if (type == "IEND") break;
            }
            // Adam7 interlaced files, which the PNG standard allows, are not decoded here: Decode
            // gives null and Texture2D.LoadImage gives false.
            if (w <= 0 || h <= 0 || interlace != 0) return null;
            int channels;
            switch (colorType)
            {
                case 0: channels = 1; break;
                case 2: channels = 3; break;
                case 3: channels = 1; break;
                case 4: channels = 2; break;
                case 6: channels = 4; break;
                default: return null;
            }
            if (colorType == 3 && palette == null) return null;
            int bitsPerPixel = channels * depth;
            int stride = (w * bitsPerPixel + 7) / 8;
            int bpp = Math.Max(1, bitsPerPixel / 8);
            byte[] raw = ZlibDecompress(idat.ToArray());
            if (raw.Length < (stride + 1) * h) return null;
            byte[] prev = new byte[stride], cur = new byte[stride];
            Color32[] px = new Color32[w * h];
            for (int y = 0; y < h; y++)
            {
                int filter = raw[y * (stride + 1)];
                Buffer.BlockCopy(raw, y * (stride + 1) + 1, cur, 0, stride);
                Unfilter(filter, cur, prev, bpp);
                for (int x = 0; x < w; x++)
                {
                    px[(h - 1 - y) * w + x] = ReadPixel(cur, x, depth, colorType, channels, palette, trns);
                }
                byte[] t = prev;
                prev = cur;
                cur = t;
            }
            return px;
        }

        static void Unfilter(int filter, byte[] cur, byte[] prev, int bpp)
        {
            for (int i = 0; i < cur.Length; i++)
            {
                int a = i >= bpp ? cur[i - bpp] : 0, b = prev[i], c = i >= bpp ? prev[i - bpp] : 0;
                int add;
                switch (filter)
                {
                    case 0: add = 0; break;
                    case 1: add = a; break;
                    case 2: add = b; break;
                    case 3: add = (a + b) >> 1; break;
                    case 4:
                        int pa = Math.Abs(b - c), pb = Math.Abs(a - c), pc = Math.Abs(a + b - 2 * c);
                        add = pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
                        break;
                    default: throw new InvalidDataException("PNG filter " + filter);
                }
                cur[i] = (byte)(cur[i] + add);
            }
        }

        // Sample k of pixel x scaled to 0..255 (16-bit: the high byte; low depths: scaled up).
        static int Sample(byte[] row, int x, int k, int depth, int channels)
        {
            if (depth == 8) return row[x * channels + k];
            // 16-bit samples keep only their high byte, so their extra precision is lost.
            if (depth == 16) return row[(x * channels + k) * 2];
            int bit = x * depth;
            int v = (row[bit >> 3] >> (8 - depth - (bit & 7))) & ((1 << depth) - 1);
            return v;
        }

        static Color32 ReadPixel(byte[] row, int x, int depth, int colorType, int channels, byte[] palette, byte[] trns)
        {
            if (colorType == 3)
            {
                int i = Sample(row, x, 0, depth, 1);
                byte a = trns != null && i < trns.Length ? trns[i] : (byte)255;
                return new Color32(palette[i * 3], palette[i * 3 + 1], palette[i * 3 + 2], a);
            }
            int s0 = Sample(row, x, 0, depth, channels);
            if (depth < 8) s0 = s0 * 255 / ((1 << depth) - 1);
            switch (colorType)
            {
                case 0: return new Color32((byte)s0, (byte)s0, (byte)s0, 255);
                case 4: return new Color32((byte)s0, (byte)s0, (byte)s0, (byte)Sample(row, x, 1, depth, channels));
                case 2: return new Color32((byte)s0, (byte)Sample(row, x, 1, depth, channels), (byte)Sample(row, x, 2, depth, channels), 255);
                default:
                    return new Color32((byte)s0, (byte)Sample(row, x, 1, depth, channels), (byte)Sample(row, x, 2, depth, channels),
                        (byte)Sample(row, x, 3, depth, channels));
            }
        }

        static byte[] ZlibCompress(byte[] raw)
        {
            MemoryStream ms = new MemoryStream();
            ms.WriteByte(0x78);
            ms.WriteByte(0x9C);
            using (DeflateStream ds = new DeflateStream(ms, CompressionMode.Compress, true)) ds.Write(raw, 0, raw.Length);
            uint adler = Adler32(raw);
            ms.WriteByte((byte)(adler >> 24));
            ms.WriteByte((byte)(adler >> 16));
            ms.WriteByte((byte)(adler >> 8));
            ms.WriteByte((byte)adler);
            return ms.ToArray();
        }

        static byte[] ZlibDecompress(byte[] z)
        {
            if (z.Length < 6 || (z[0] & 0x0F) != 8 || ((z[0] << 8) | z[1]) % 31 != 0) throw new InvalidDataException("zlib header");
            MemoryStream outp = new MemoryStream();
            using (DeflateStream ds = new DeflateStream(new MemoryStream(z, 2, z.Length - 2), CompressionMode.Decompress)) ds.CopyTo(outp);
            byte[] raw = outp.ToArray();
            if (Adler32(raw) != (uint)GetInt(z, z.Length - 4)) throw new InvalidDataException("zlib checksum");
            return raw;
        }

        static uint Adler32(byte[] d)
        {
            uint a = 1, b = 0;
            foreach (byte x in d)
            {
                a = (a + x) % 65521;
                b = (b + a) % 65521;
            }
            return (b << 16) | a;
        }

        static uint Crc(byte[] d, int off, int len)
        {
            if (s_CrcTable == null)
            {
                uint[] t = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    t[n] = c;
                }
                s_CrcTable = t;
            }
            uint crc = 0xFFFFFFFFu;
            for (int i = off; i < off + len; i++) crc = s_CrcTable[(crc ^ d[i]) & 0xFF] ^ (crc >> 8);
            return crc ^ 0xFFFFFFFFu;
        }

        static void WriteChunk(Stream s, string type, byte[] body)
        {
            byte[] chunk = new byte[body.Length + 12];
            PutInt(chunk, 0, body.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
            Buffer.BlockCopy(body, 0, chunk, 8, body.Length);
            PutInt(chunk, body.Length + 8, (int)Crc(chunk, 4, body.Length + 4));
            s.Write(chunk, 0, chunk.Length);
        }

        static byte[] Slice(byte[] d, int off, int len)
        {
            byte[] r = new byte[len];
            Buffer.BlockCopy(d, off, r, 0, len);
            return r;
        }

        static int GetInt(byte[] d, int o) { return (d[o] << 24) | (d[o + 1] << 16) | (d[o + 2] << 8) | d[o + 3]; }

        static void PutInt(byte[] d, int o, int v)
        {
            d[o] = (byte)(v >> 24);
            d[o + 1] = (byte)(v >> 16);
            d[o + 2] = (byte)(v >> 8);
            d[o + 3] = (byte)v;
        }
    }
}
