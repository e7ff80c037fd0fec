// Stand-in for Android.Graphics and Android.Graphics.Drawables: bitmaps keep their size (encoded/decoded as PNG headers,
// JPEG size markers), canvas and paint keep values and draw nothing; Matrix does the real 3x3 arithmetic.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Runtime;

namespace Android.Graphics
{
    public struct Color
    {
        private readonly uint _argb;

        public Color(int argb) { _argb = unchecked((uint)argb); }

        public static Color Black => new Color(unchecked((int)0xFF000000));
        public static Color White => new Color(unchecked((int)0xFFFFFFFF));
        public static Color Red => new Color(unchecked((int)0xFFFF0000));
        public static Color Transparent => new Color(0);

        public int ToArgb() => unchecked((int)_argb);

        /// <summary>#RGB, #ARGB, #RRGGBB or #AARRGGBB.</summary>
        public static Color ParseColor(string colorString)
        {
            var s = colorString?.Trim() ?? throw new Java.Lang.IllegalArgumentException("Unknown color");
            // A named color such as "red" throws here, unlike Android's parseColor, which accepts
            // a short list of color names.
            if (!s.StartsWith("#")) throw new Java.Lang.IllegalArgumentException("Unknown color: " + s);
            s = s.Substring(1);
            // Three or four digits are widened by doubling each one, so "F0A" becomes "FF00AA" and
            // then gets alpha FF. Android's parseColor accepts only six or eight digits and throws
            // on these lengths.
            if (s.Length == 3 || s.Length == 4)
            {
                var expanded = string.Empty;
                foreach (var c in s) expanded += new string(c, 2);
                s = expanded;
            }
            var value = uint.Parse(s, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            if (s.Length == 6) value |= 0xFF000000;
            else if (s.Length != 8) throw new Java.Lang.IllegalArgumentException("Unknown color: " + colorString);
            return new Color(unchecked((int)value));
        }

        public static implicit operator int(Color color) => color.ToArgb();
        public static bool operator ==(Color a, Color b) => a._argb == b._argb;
        public static bool operator !=(Color a, Color b) => a._argb != b._argb;
        public override bool Equals(object obj) => obj is Color c && c._argb == _argb;
        public override int GetHashCode() => (int)_argb;
        public override string ToString() => "#" + _argb.ToString("X8");
    }

    public enum TypefaceStyle { Normal = 0, Bold = 1, Italic = 2, BoldItalic = 3 }

    public class Typeface : Java.Lang.Object
    {
        private Typeface(string family, TypefaceStyle style) { Family = family; Style = style; }

        public string Family { get; }
        public TypefaceStyle Style { get; }

        public static Typeface SansSerif { get; } = new Typeface("sans-serif", TypefaceStyle.Normal);
        public static Typeface Serif { get; } = new Typeface("serif", TypefaceStyle.Normal);
        public static Typeface Monospace { get; } = new Typeface("monospace", TypefaceStyle.Normal);

        internal static Typeface FromResource(string name) => new Typeface(name, TypefaceStyle.Normal);
        public override string ToString() => Family;
    }

    public class Bitmap : Java.Lang.Object
    {
        private Config _config;

        private Bitmap(int width, int height, Config config)
        {
            if (width <= 0 || height <= 0) throw new Java.Lang.IllegalArgumentException("width and height must be > 0");
            Width = width; Height = height; _config = config ?? Config.Argb8888;
        }

        public int Width { get; }
        public int Height { get; }

        public int ByteCount => Width * Height * 4;
        public Config GetConfig() => _config;
        /// <summary>
        /// Nothing is freed or marked, and the bitmap stays usable afterwards. On Android, drawing
        /// a recycled bitmap throws.
        /// </summary>
        public void Recycle() { }
        /// <summary>
        /// The copy is blank, not a copy of the pixels, and isMutable is ignored.
        /// </summary>
        public Bitmap Copy(Config config, bool isMutable) => new Bitmap(Width, Height, config);

        public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap(width, height, config);
        public static Bitmap CreateBitmap(Bitmap src) => new Bitmap(src.Width, src.Height, src._config);
        /// <summary>
        /// x and y are ignored, and the area is not checked against the source. Android throws when
        /// x + width or y + height goes past the source bitmap.
        /// </summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height) => new Bitmap(width, height, source._config);

        /// <summary>The size a transform gives: the bounds of the source rectangle mapped by the matrix.</summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            if (m == null) return new Bitmap(width, height, source._config);
            var pts = new float[] { 0, 0, width, 0, 0, height, width, height };
            m.MapPoints(pts);
            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
            for (var i = 0; i < 8; i += 2)
            {
                minX = Math.Min(minX, pts[i]); maxX = Math.Max(maxX, pts[i]);
                minY = Math.Min(minY, pts[i + 1]); maxY = Math.Max(maxY, pts[i + 1]);
            }
            return new Bitmap(Math.Max(1, (int)Math.Round(maxX - minX)), Math.Max(1, (int)Math.Round(maxY - minY)), source._config);
        }

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) => new Bitmap(dstWidth, dstHeight, src._config);

        public Task<bool> CompressAsync(CompressFormat format, int quality, Stream stream) => Task.FromResult(Compress(format, quality, stream));

        /// <summary>Writes a blank PNG of the bitmap's size (whatever the format asked for).</summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            var png = EncodePng(Width, Height);
            stream.Write(png, 0, png.Length);
            return true;
        }

        internal static byte[] EncodePng(int width, int height)
        {
            using var ms = new MemoryStream();
            ms.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var ihdr = new byte[13];
            WriteInt(ihdr, 0, width); WriteInt(ihdr, 4, height);
            ihdr[8] = 8; ihdr[9] = 6;
            Chunk(ms, "IHDR", ihdr);
            using (var raw = new MemoryStream())
            {
                using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
                {
                    var row = new byte[1 + width * 4];
                    for (var y = 0; y < height; y++) z.Write(row, 0, row.Length);
                }
                Chunk(ms, "IDAT", raw.ToArray());
            }
            Chunk(ms, "IEND", Array.Empty<byte>());
            return ms.ToArray();
        }

        private static void WriteInt(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }

        private static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            WriteInt(head, 0, data.Length);
            for (var i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            var crc = Crc32(Concat(head, data));
            var c = new byte[4];
            WriteInt(c, 0, unchecked((int)crc));
            s.Write(c, 0, 4);
        }

        private static uint Crc32(byte[] bytes)
        {
            var crc = 0xFFFFFFFFu;
            foreach (var b in bytes)
            {
                crc ^= b;
                for (var k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
            }
            return ~crc;
        }

        private static byte[] Concat(byte[] head, byte[] data)
        {
            var all = new byte[4 + data.Length];
            Array.Copy(head, 4, all, 0, 4);
            Array.Copy(data, 0, all, 4, data.Length);
            return all;
        }

        public sealed class Config : Java.Lang.Object
        {
            private readonly string _name;
            private Config(string name) { _name = name; }
            public static Config Argb8888 { get; } = new Config("ARGB_8888");
            public override string ToString() => _name;
        }

        public sealed class CompressFormat : Java.Lang.Object
        {
            private readonly string _name;
            private CompressFormat(string name) { _name = name; }
            public static CompressFormat Jpeg { get; } = new CompressFormat("JPEG");
            public static CompressFormat Png { get; } = new CompressFormat("PNG");
            public override string ToString() => _name;
        }
    }

    /// <summary>Decodes the size of PNG and JPEG data (no pixels are kept).</summary>
    public static class BitmapFactory
    {
        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }
            public int InSampleSize { get; set; } = 1;
            public int InDensity { get; set; }
            public int InTargetDensity { get; set; }
            public int OutWidth { get; set; } = -1;
            public int OutHeight { get; set; } = -1;
        }

        public static Bitmap DecodeByteArray(byte[] data, int offset, int length) => DecodeByteArray(data, offset, length, null);

        public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts)
        {
            var bytes = new byte[length];
            Array.Copy(data, offset, bytes, 0, length);
            return Decode(bytes, opts);
        }

        public static Task<Bitmap> DecodeByteArrayAsync(byte[] data, int offset, int length) => Task.FromResult(DecodeByteArray(data, offset, length));
        public static Task<Bitmap> DecodeByteArrayAsync(byte[] data, int offset, int length, Options opts) => Task.FromResult(DecodeByteArray(data, offset, length, opts));

        public static Bitmap DecodeFile(string pathName, Options opts) => File.Exists(pathName) ? Decode(File.ReadAllBytes(pathName), opts) : null;

        public static Bitmap DecodeFileDescriptor(Java.IO.FileDescriptor fd, Rect outPadding, Options opts) => DecodeFile(fd.Path, opts);

        /// <summary>A drawable/ image is of density 160 and, unless asked otherwise, for the screen's density.</summary>
        public static Bitmap DecodeResource(Resources res, int id, Options opts)
        {
            res.GetDrawable(id, null);
            if (opts != null)
            {
                opts.InDensity = (int)Android.Util.DisplayMetricsDensity.Medium;
                if (opts.InTargetDensity == 0) opts.InTargetDensity = (int)res.DisplayMetrics.DensityDpi;
            }
            // Every resource decodes as the same 48x48 image. The densities set above are only
            // written back and never used to scale it, unlike Android, which scales by
            // InTargetDensity / InDensity.
            return Decode(Bitmap.EncodePng(48, 48), opts);
        }

        private static Bitmap Decode(byte[] data, Options opts)
        {
            if (!TryReadSize(data, out var w, out var h, out var mime)) return null;
            // Any sample size of 1 or more divides the size as given, so 3 turns 300x300 into
            // 100x100. Android rounds InSampleSize down to a power of two, so 3 acts as 2 and
            // gives 150x150.
            var sample = Math.Max(1, opts?.InSampleSize ?? 1);
            if (opts != null)
            {
                opts.OutWidth = w / sample; opts.OutHeight = h / sample;
                if (opts.InJustDecodeBounds) return null;
            }
            return Bitmap.CreateBitmap(Math.Max(1, w / sample), Math.Max(1, h / sample), Bitmap.Config.Argb8888);
        }

        internal static bool TryReadSize(byte[] d, out int width, out int height, out string mime)
        {
            width = height = 0; mime = null;
            if (d.Length >= 24 && d[0] == 137 && d[1] == 80 && d[2] == 78 && d[3] == 71)
            {
                width = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
                height = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
                mime = "image/png";
                return width > 0 && height > 0;
            }
            if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
            {
                var i = 2;
                while (i + 9 < d.Length)
                {
                    if (d[i] != 0xFF) { i++; continue; }
                    var marker = d[i + 1];
                    if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7)) { i += 2; continue; }
                    var len = d[i + 2] << 8 | d[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        height = d[i + 5] << 8 | d[i + 6];
                        width = d[i + 7] << 8 | d[i + 8];
                        mime = "image/jpeg";
                        return width > 0 && height > 0;
                    }
                    i += 2 + len;
                }
            }
            return false;
        }
    }

    public class Canvas : Java.Lang.Object
    {
        public Canvas(Bitmap bitmap) { }

        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint) { }
        public void DrawBitmap(Bitmap bitmap, Matrix matrix, Paint paint) { }
        public void DrawBitmap(Bitmap bitmap, Rect src, Rect dst, Paint paint) { }
        public void DrawCircle(float cx, float cy, float radius, Paint paint) { }
        public void DrawColor(Color color) { }
        public void DrawColor(Color color, PorterDuff.Mode mode) { }
        public void DrawPath(Path path, Paint paint) { }
    }

    public class Paint : Java.Lang.Object
    {
        public Paint() { }

        public bool AntiAlias { get; set; }
        public bool Dither { get; set; }
        public Color Color { get; set; } = Color.Black;
        public int Alpha { get; set; } = 255;
        public float StrokeWidth { get; set; }
        public Join StrokeJoin { get; set; }
        private Style _style;
        private Xfermode _xfermode;

        public void SetStyle(Style style) => _style = style;
        public Xfermode SetXfermode(Xfermode xfermode) => _xfermode = xfermode;
        /// <summary>
        /// The shadow is not kept, so nothing set here can be read back.
        /// </summary>
        public void SetShadowLayer(float radius, float dx, float dy, Color shadowColor) { }

        public sealed class Style : Java.Lang.Object
        {
            private readonly string _name;
            private Style(string name) { _name = name; }
            public static Style Fill { get; } = new Style("FILL");
            public static Style Stroke { get; } = new Style("STROKE");
            public override string ToString() => _name;
        }

        public sealed class Join : Java.Lang.Object
        {
            private readonly string _name;
            private Join(string name) { _name = name; }
            public static Join Round { get; } = new Join("ROUND");
            public override string ToString() => _name;
        }
    }

    public static class PorterDuff
    {
        public sealed class Mode : Java.Lang.Object
        {
            private readonly string _name;
            private Mode(string name) { _name = name; }
            public static Mode Clear { get; } = new Mode("CLEAR");
            public static Mode SrcIn { get; } = new Mode("SRC_IN");
            public override string ToString() => _name;
        }
    }

    public class Xfermode : Java.Lang.Object { }

    public class PorterDuffXfermode : Xfermode
    {
        public PorterDuffXfermode(PorterDuff.Mode mode) { Mode = mode; }
        public PorterDuff.Mode Mode { get; }
    }

    public class ColorFilter : Java.Lang.Object { }

    public class PorterDuffColorFilter : ColorFilter
    {
        public PorterDuffColorFilter(Color color, PorterDuff.Mode mode) { Color = color; Mode = mode; }
        public Color Color { get; }
        public PorterDuff.Mode Mode { get; }
    }

    /// <summary>Named by the app (an alias) and not used further.</summary>
    public class ColorMatrix : Java.Lang.Object { }

    public class Rect : Java.Lang.Object
    {
        public Rect() { }
        public Rect(int left, int top, int right, int bottom) { Set(left, top, right, bottom); }

        public int Left { get; set; }
        public int Top { get; set; }
        public int Right { get; set; }
        public int Bottom { get; set; }

        public int Width() => Right - Left;
        public int Height() => Bottom - Top;
        public void Set(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public int CenterX() => (Left + Right) / 2;
        public int CenterY() => (Top + Bottom) / 2;
        public bool Contains(int x, int y) => x >= Left && x < Right && y >= Top && y < Bottom;
        public void Offset(int dx, int dy) { Left += dx; Right += dx; Top += dy; Bottom += dy; }
        public override string ToString() => $"Rect({Left}, {Top} - {Right}, {Bottom})";
    }

    public class RectF : Java.Lang.Object { }

    public class Point : Java.Lang.Object
    {
        public Point() { }
        public Point(int x, int y) { X = x; Y = y; }
        public int X { get; set; }
        public int Y { get; set; }
        public void Set(int x, int y) { X = x; Y = y; }
        public override bool Equals(object obj) => obj is Point p && p.X == X && p.Y == Y;
        public override int GetHashCode() => X * 31 + Y;
    }

    public class PointF : Java.Lang.Object
    {
        public PointF() { }
        public PointF(float x, float y) { X = x; Y = y; }
        public float X { get; set; }
        public float Y { get; set; }
        public void Set(float x, float y) { X = x; Y = y; }
        public float Length() => (float)Math.Sqrt(X * X + Y * Y);
        public static float Length(float x, float y) => (float)Math.Sqrt(x * x + y * y);
    }

    /// <summary>A 3x3 affine matrix (values in Android's order: MscaleX, MskewX, MtransX, MskewY, MscaleY, MtransY, ...).</summary>
    public class Matrix : Java.Lang.Object
    {

        public const int MtransX = 2;

        private float[] _v = Identity();

        public Matrix() { }

        private static float[] Identity() => new float[] { 1, 0, 0, 0, 1, 0, 0, 0, 1 };

        private static float[] Multiply(float[] a, float[] b)
        {
            var r = new float[9];
            for (var i = 0; i < 3; i++)
                for (var j = 0; j < 3; j++)
                    r[i * 3 + j] = a[i * 3] * b[j] + a[i * 3 + 1] * b[3 + j] + a[i * 3 + 2] * b[6 + j];
            return r;
        }

        private static float[] Scale(float sx, float sy, float px, float py) => new[] { sx, 0, px - sx * px, 0, sy, py - sy * py, 0, 0, 1 };
        private static float[] Rotation(float degrees, float px, float py)
        {
            var rad = degrees * Math.PI / 180;
            float c = (float)Math.Cos(rad), s = (float)Math.Sin(rad);
            return new[] { c, -s, px - c * px + s * py, s, c, py - s * px - c * py, 0, 0, 1 };
        }

        public void GetValues(float[] values) => Array.Copy(_v, values, 9);
        public void SetScale(float sx, float sy) => _v = Scale(sx, sy, 0, 0);
        public void SetScale(float sx, float sy, float px, float py) => _v = Scale(sx, sy, px, py);
        public bool PostRotate(float degrees) { _v = Multiply(Rotation(degrees, 0, 0), _v); return true; }
        public bool PostRotate(float degrees, float px, float py) { _v = Multiply(Rotation(degrees, px, py), _v); return true; }

        public void MapPoints(float[] pts)
        {
            for (var i = 0; i + 1 < pts.Length; i += 2)
            {
                float x = pts[i], y = pts[i + 1];
                pts[i] = _v[0] * x + _v[1] * y + _v[2];
                pts[i + 1] = _v[3] * x + _v[4] * y + _v[5];
            }
        }

    }

    /// <summary>A path keeps the points it was given.</summary>
    public class Path : Java.Lang.Object
    {
        private readonly List<PointF> _points = new List<PointF>();

        public Path() { }

        public void MoveTo(float x, float y) => _points.Add(new PointF(x, y));
        public void LineTo(float x, float y) => _points.Add(new PointF(x, y));
        public void Reset() => _points.Clear();

        public void Transform(Matrix matrix)
        {
            foreach (var p in _points)
            {
                var pts = new[] { p.X, p.Y };
                matrix.MapPoints(pts);
                p.Set(pts[0], pts[1]);
            }
        }
    }

    public class SurfaceTexture : Java.Lang.Object
    {
        public SurfaceTexture(int texName) { }
    }
}

namespace Android.Graphics.Drawables
{
    public enum ShapeType { Rectangle = 0, Oval = 1, Line = 2, Ring = 3 }

    /// <summary>A drawable keeps its bounds, tint and the resource it came from; it draws nothing.</summary>
    public class Drawable : Java.Lang.Object
    {
        public Drawable() { }

        public int ResourceId { get; internal set; }
        public Rect Bounds { get; private set; } = new Rect();
        /// <summary>
        /// Any drawable with a resource id reports 48 here, whatever the resource holds. On Android
        /// the intrinsic size depends on the image.
        /// </summary>
        public virtual int IntrinsicWidth => ResourceId != 0 ? 48 : -1;
        public virtual int IntrinsicHeight => ResourceId != 0 ? 48 : -1;
        public int Alpha { get; set; } = 255;
        public ColorFilter ColorFilter { get; private set; }
        public int? Tint { get; private set; }

        public void SetBounds(int left, int top, int right, int bottom) => Bounds = new Rect(left, top, right, bottom);
        public void SetColorFilter(Color color, PorterDuff.Mode mode) => ColorFilter = new PorterDuffColorFilter(color, mode);
        public void SetColorFilter(ColorFilter colorFilter) => ColorFilter = colorFilter;
        public void SetTint(int tintColor) => Tint = tintColor;
        public virtual void Draw(Canvas canvas) { }
        public override string ToString() => ResourceId != 0 && ResourceTable.TryName(ResourceId, out _, out var n) ? "@drawable/" + n : GetType().Name;
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Resources res, Bitmap bitmap) { Bitmap = bitmap; }
        public Bitmap Bitmap { get; }
        public override int IntrinsicWidth => Bitmap?.Width ?? -1;
        public override int IntrinsicHeight => Bitmap?.Height ?? -1;
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) { Color = color; }
        public Color Color { get; set; }
    }

    public class GradientDrawable : Drawable
    {
        public ShapeType Shape { get; private set; }
        public float CornerRadius { get; private set; }
        public int? FillColor { get; private set; }
        public int StrokeWidth { get; private set; }
        public int StrokeColor { get; private set; }

        public void SetShape(ShapeType shape) => Shape = shape;
        public void SetCornerRadius(float radius) => CornerRadius = radius;
        public void SetColor(int argb) => SetColor(new Color(argb));
        public void SetColor(Color color) => FillColor = color.ToArgb();
        public void SetStroke(int width, Color color) { StrokeWidth = width; StrokeColor = color.ToArgb(); }
    }

    public class ShapeDrawable : Drawable
    {
        public ShapeDrawable() { }
        public ShapeDrawable(Shapes.Shape s) { Shape = s; }
        public Shapes.Shape Shape { get; set; }
        public Paint Paint { get; } = new Paint();
    }

    public class LayerDrawable : Drawable
    {
        private readonly Drawable[] _layers;
        public LayerDrawable(Drawable[] layers) { _layers = layers; }
        /// <summary>
        /// Insets are ignored and the layers are never used.
        /// </summary>
        public void SetLayerInset(int index, int l, int t, int r, int b) { }
    }
}

namespace Android.Graphics.Drawables.Shapes
{
    public class Shape : Java.Lang.Object { }

    public class RoundRectShape : Shape
    {
        public RoundRectShape(float[] outerRadii, RectF inset, float[] innerRadii) { }
    }
}

