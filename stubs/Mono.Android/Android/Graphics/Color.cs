// Stand-in for Android.Graphics.Color: an ARGB colour value.
namespace Android.Graphics
{
    public struct Color
    {
        public Color(int r, int g, int b, int a = 255)
        {
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
            A = (byte)a;
        }

        public Color(int argb)
            : this((argb >> 16) & 0xff, (argb >> 8) & 0xff, argb & 0xff, (argb >> 24) & 0xff)
        {
        }

        public byte A { get; set; }

        public byte R { get; set; }

        public byte G { get; set; }

        public byte B { get; set; }

        public int ToArgb() => (A << 24) | (R << 16) | (G << 8) | B;

        public static Color Argb(int a, int r, int g, int b) => new Color(r, g, b, a);

        public static Color Rgb(int r, int g, int b) => new Color(r, g, b);

        public static Color Transparent => new Color(0, 0, 0, 0);

        public static Color Black => new Color(0, 0, 0);

        public static Color White => new Color(255, 255, 255);

        public override string ToString() => $"#{ToArgb():X8}";
    }
}
