// Stand-in for Progress Telerik Reporting: Telerik.Reporting.Drawing (measures, positions, palettes, style).
using System.Drawing;

namespace Telerik.Reporting.Drawing
{
    public enum UnitType
    {
        Pixel,
        Point,
        Cm
    }

    public struct Unit
    {
        public Unit(double value) : this(value, UnitType.Pixel)
        {
        }

        public Unit(double value, UnitType type)
        {
            Value = value;
            Type = type;
        }

        public double Value { get; private set; }

        public UnitType Type { get; private set; }

        public static Unit Cm(double value)
        {
            return new Unit(value, UnitType.Cm);
        }

        public static Unit FromPixels(double value, UnitType type)
        {
            // 96 pixels to the inch, 72 points to the inch
            return type == UnitType.Point ? new Unit(value * 72 / 96, UnitType.Point)
                : type == UnitType.Cm ? new Unit(value * 2.54 / 96, UnitType.Cm)
                : new Unit(value, UnitType.Pixel);
        }
    }

    public struct SizeU
    {
        public SizeU(Unit width, Unit height)
        {
            Width = width;
            Height = height;
        }

        public Unit Width { get; private set; }

        public Unit Height { get; private set; }
    }

    public struct PointU
    {
        public PointU(Unit x, Unit y)
        {
            X = x;
            Y = y;
        }

        public Unit X { get; private set; }

        public Unit Y { get; private set; }
    }

    public class ColorPalette
    {
        public ColorPalette(params Color[] colors)
        {
            Colors = colors;
        }

        public Color[] Colors { get; private set; }
    }

    public class Style
    {
        public Style()
        {
            Visible = true;
        }

        public bool Visible { get; set; }
    }
}
