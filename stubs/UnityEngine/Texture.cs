// Stand-in for part of the Unity engine, written for this project so its scripts run on Mono:
// textures with real pixels (PNG/JPEG through System.Drawing) and sprites.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width => 0;
        public virtual int height => 0;
    }

    /// <summary>RGBA, 8 bits a channel; rows counted from the bottom, as in Unity.</summary>
    public class Texture2D : Texture
    {
        int w, h;
        byte[] px;

        public Texture2D(int width, int height)
        {
            w = width;
            h = height;
            px = new byte[w * h * 4];
        }

        public override int width => w;
        public override int height => h;

        internal override Object CloneAsset()
        {
            var t = (Texture2D)base.CloneAsset();
            t.px = (byte[])px.Clone();
            return t;
        }

        /// <summary>Decodes PNG or JPEG bytes, taking their size; false (texture unchanged) when they can't be read.</summary>
        public bool LoadImage(byte[] data)
        {
            try
            {
                using (var ms = new MemoryStream(data))
                using (var bmp = new Bitmap(ms))
                {
                    int bw = bmp.Width, bh = bmp.Height;
                    var pixels = new byte[bw * bh * 4];
                    var row = new byte[bw * 4];
                    var bd = bmp.LockBits(new Rectangle(0, 0, bw, bh), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                    try
                    {
                        for (int y = 0; y < bh; y++)
                        {
                            Marshal.Copy(IntPtr.Add(bd.Scan0, y * bd.Stride), row, 0, row.Length);
                            int o = (bh - 1 - y) * bw * 4;
                            for (int x = 0; x < row.Length; x += 4)
                            {
                                pixels[o + x] = row[x + 2];
                                pixels[o + x + 1] = row[x + 1];
                                pixels[o + x + 2] = row[x];
                                pixels[o + x + 3] = row[x + 3];
                            }
                        }
                    }
                    finally { bmp.UnlockBits(bd); }
                    w = bw;
                    h = bh;
                    px = pixels;
                    return true;
                }
            }
            catch (Exception) { return false; }
        }

        public byte[] EncodeToPNG() => Encode(ImageFormat.Png, null);

        byte[] Encode(object format, EncoderParameters args)
        {
            using (var bmp = new Bitmap(w, h, PixelFormat.Format32bppArgb))
            {
                var bd = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                var row = new byte[w * 4];
                for (int y = 0; y < h; y++)
                {
                    int o = (h - 1 - y) * w * 4;
                    for (int x = 0; x < row.Length; x += 4)
                    {
                        row[x] = px[o + x + 2];
                        row[x + 1] = px[o + x + 1];
                        row[x + 2] = px[o + x];
                        row[x + 3] = px[o + x + 3];
                    }
                    Marshal.Copy(row, 0, IntPtr.Add(bd.Scan0, y * bd.Stride), row.Length);
                }
                bmp.UnlockBits(bd);
                using (var ms = new MemoryStream())
                {
                    if (format is ImageCodecInfo codec) bmp.Save(ms, codec, args);
                    else bmp.Save(ms, (ImageFormat)format);
                    return ms.ToArray();
                }
            }
        }

        static byte B(float v) => (byte)Math.Round(Mathf.Clamp01(v) * 255);
        Color At(int i) => new Color(px[i] / 255f, px[i + 1] / 255f, px[i + 2] / 255f, px[i + 3] / 255f);
        void Put(int i, Color c)
        {
            px[i] = B(c.r); px[i + 1] = B(c.g); px[i + 2] = B(c.b); px[i + 3] = B(c.a);
        }

        public Color[] GetPixels() => GetPixels(0, 0, w, h);
        /// <summary>The block from (x, y), y counted from the bottom, row by row from the bottom.</summary>
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Check(x, y, blockWidth, blockHeight);
            var r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) r[j * blockWidth + i] = At(((y + j) * w + x + i) * 4);
            return r;
        }
        public void SetPixels(Color[] colors) => SetPixels(0, 0, w, h, colors);
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            Check(x, y, blockWidth, blockHeight);
            if (colors == null || colors.Length < blockWidth * blockHeight) throw new ArgumentException("SetPixels: array is too small");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) Put(((y + j) * w + x + i) * 4, colors[j * blockWidth + i]);
        }
        void Check(int x, int y, int bw, int bh)
        {
            if (x < 0 || y < 0 || bw < 0 || bh < 0 || x + bw > w || y + bh > h)
                throw new ArgumentException("Texture rectangle is out of bounds (" + x + "+" + bw + ", " + y + "+" + bh + " in " + w + "x" + h + ")");
        }
        /// <summary>Coordinates outside are clamped to the edge.</summary>
        public Color GetPixel(int x, int y) =>
            w == 0 || h == 0 ? Color.clear : At((Mathf.Clamp(y, 0, h - 1) * w + Mathf.Clamp(x, 0, w - 1)) * 4);
        /// <summary>Nothing to upload here.</summary>
        public void Apply() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        Sprite() { }
        /// <summary>
        /// The pivot argument is dropped, so a sprite from this stub has no pivot; Unity keeps it
        /// and reports it through Sprite.pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
    }
}
