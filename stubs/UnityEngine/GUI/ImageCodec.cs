// Stand-in for the game engine: the image reading behind Texture2D.LoadImage. 8-bit non-interlaced
// PNG is decoded; of JPEG and other PNG only the size is read (grey pixels).
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine {
    static class ImageCodec {
        static int BE(byte[] b, int i) => (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3];

        public static (int w, int h, Color[] pixels)? Decode(byte[] d) {
            if (d == null || d.Length < 24) return null;
            if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G') return DecodePng(d);
            if (d[0] == 0xFF && d[1] == 0xD8) return DecodeJpegSize(d);
            return null;
        }

        static (int, int, Color[])? Blank(int w, int h) {
            var p = new Color[w * h];
            for (int i = 0; i < p.Length; i++) p[i] = Color.grey;
            return (w, h, p);
        }

        static (int, int, Color[])? DecodeJpegSize(byte[] d) {
            for (int i = 2; i + 9 < d.Length;) {
                if (d[i] != 0xFF) { i++; continue; }
                int m = d[i + 1];
                if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                    return Blank((d[i + 7] << 8) | d[i + 8], (d[i + 5] << 8) | d[i + 6]);
                if (m == 0xD8 || m == 0x01 || (m >= 0xD0 && m <= 0xD7)) { i += 2; continue; }
                i += 2 + ((d[i + 2] << 8) | d[i + 3]);
            }
            return null;
        }

        static (int, int, Color[])? DecodePng(byte[] d) {
            int w = 0, h = 0, depth = 0, type = 0, interlace = 0;
            byte[] palette = null, trns = null;
            var idat = new MemoryStream();
            for (int i = 8; i + 8 <= d.Length;) {
                int len = BE(d, i);
                string kind = System.Text.Encoding.ASCII.GetString(d, i + 4, 4);
                if (len < 0 || i + 12 + len > d.Length) break;
                int s = i + 8;
                if (kind == "IHDR") { w = BE(d, s); h = BE(d, s + 4); depth = d[s + 8]; type = d[s + 9]; interlace = d[s + 12]; }
                else if (kind == "PLTE") palette = d.AsSpan(s, len).ToArray();
                else if (kind == "tRNS") trns = d.AsSpan(s, len).ToArray();
                else if (kind == "IDAT") idat.Write(d, s, len);
                else if (kind == "IEND") break;
                i += 12 + len;
            }
            if (w <= 0 || h <= 0) return null;
            int channels = type switch { 0 => 1, 2 => 3, 3 => 1, 4 => 2, 6 => 4, _ => 0 };
            if (depth != 8 || interlace != 0 || channels == 0) return Blank(w, h);
            int stride = w * channels;
            var raw = new byte[h * (stride + 1)];
            try {
                idat.Position = 0;
                using var z = new ZLibStream(idat, CompressionMode.Decompress);
                int got = 0, n;
                while (got < raw.Length && (n = z.Read(raw, got, raw.Length - got)) > 0) got += n;
            } catch (InvalidDataException) { return Blank(w, h); }
            var cur = new byte[stride];
            var prev = new byte[stride];
            var px = new Color[w * h];
            for (int y = 0; y < h; y++) {
                int f = raw[y * (stride + 1)];
                for (int x = 0; x < stride; x++) {
                    int a = x >= channels ? cur[x - channels] : 0, b = prev[x], c = x >= channels ? prev[x - channels] : 0;
                    int v = raw[y * (stride + 1) + 1 + x];
                    int pred = f switch { 1 => a, 2 => b, 3 => (a + b) / 2, 4 => Paeth(a, b, c), _ => 0 };
                    cur[x] = (byte)(v + pred);
                }
                for (int x = 0; x < w; x++) {
                    int o = x * channels;
                    Color32 c32 = type switch {
                        0 => new Color32(cur[o], cur[o], cur[o], 255),
                        2 => new Color32(cur[o], cur[o + 1], cur[o + 2], 255),
                        3 => Pal(palette, trns, cur[o]),
                        4 => new Color32(cur[o], cur[o], cur[o], cur[o + 1]),
                        _ => new Color32(cur[o], cur[o + 1], cur[o + 2], cur[o + 3]),
                    };
                    px[(h - 1 - y) * w + x] = c32;
                }
                (cur, prev) = (prev, cur);
            }
            return (w, h, px);
        }
        static Color32 Pal(byte[] pal, byte[] trns, int i) {
            if (pal == null || i * 3 + 2 >= pal.Length) return new Color32(0, 0, 0, 255);
            return new Color32(pal[i * 3], pal[i * 3 + 1], pal[i * 3 + 2], trns != null && i < trns.Length ? trns[i] : (byte)255);
        }
        static int Paeth(int a, int b, int c) {
            int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
            return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
        }
    }
}
