// Stand-in for Syncfusion.Drawing (Syncfusion's portable drawing primitives): the colour, point, size and rectangle the callers use.
namespace Syncfusion.Drawing;

public struct Color
{
    public byte A { get; private set; }
    public byte R { get; private set; }
    public byte G { get; private set; }
    public byte B { get; private set; }

    public static Color Black => FromArgb(255, 0, 0, 0);

    internal bool IsEmpty => A == 0 && R == 0 && G == 0 && B == 0;

    internal static Color FromArgb(int a, int r, int g, int b) => new() { A = (byte)a, R = (byte)r, G = (byte)g, B = (byte)b };
}

public struct PointF
{
    public PointF(float x, float y)
    {
        X = x;
        Y = y;
    }

    public static PointF Empty => default;
    public float X { get; set; }
    public float Y { get; set; }
}

public struct SizeF
{
    public SizeF(float width, float height)
    {
        Width = width;
        Height = height;
    }

    public float Width { get; set; }
    public float Height { get; set; }
}

public struct RectangleF
{
    public RectangleF(float x, float y, float width, float height)
    {
        X = x;
        Y = y;
        Width = width;
        Height = height;
    }

    public RectangleF(PointF location, SizeF size) : this(location.X, location.Y, size.Width, size.Height)
    {
    }

    public float X { get; set; }
    public float Y { get; set; }
    public float Width { get; set; }
    public float Height { get; set; }
}
