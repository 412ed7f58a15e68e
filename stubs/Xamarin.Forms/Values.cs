// Stand-in for Xamarin.Forms (not served): value types (Color, Thickness, GridLength, LayoutOptions, Point) and their type converters.
using System;
using System.Globalization;
using System.Reflection;

namespace Xamarin.Forms
{
    public enum ColorMode { Default, Rgb, Hsl }

    [TypeConverter(typeof(ColorTypeConverter))]
    public readonly partial struct Color : IEquatable<Color>
    {
        readonly float _r, _g, _b, _a;
        readonly ColorMode _mode;

        Color(double r, double g, double b, double a, ColorMode mode)
        {
            _r = (float)Clamp(r);
            _g = (float)Clamp(g);
            _b = (float)Clamp(b);
            _a = (float)Clamp(a);
            _mode = mode;
        }

        public Color(double r, double g, double b, double a) : this(r, g, b, a, ColorMode.Rgb) { }
        public Color(double value) : this(value, value, value, 1) { }

        static double Clamp(double v) => v < 0 ? 0 : v > 1 ? 1 : v;

        public double R => _r;
        public double G => _g;
        public double B => _b;
        public double A => _a;
        public bool IsDefault => _mode == ColorMode.Default;

        public static Color Default => new Color(-1, -1, -1, -1, ColorMode.Default);

        public static Color FromRgba(int r, int g, int b, int a) => new Color(r / 255.0, g / 255.0, b / 255.0, a / 255.0);
        public static Color FromRgb(int r, int g, int b) => FromRgba(r, g, b, 255);

        /// <summary>#RGB, #ARGB, #RRGGBB, #AARRGGBB (the '#' optional).</summary>
        public static Color FromHex(string hex)
        {
            hex = hex.Trim();
            if (hex.StartsWith("#", StringComparison.Ordinal))
                hex = hex.Substring(1);
            int H(int i) => int.Parse(hex.Substring(i, 1), NumberStyles.HexNumber) * 17;
            int HH(int i) => int.Parse(hex.Substring(i, 2), NumberStyles.HexNumber);
            // A length other than 3, 4, 6 or 8 digits throws FormatException in this stub, whereas
            // Xamarin.Forms returns Color.Default for it.
            switch (hex.Length)
            {
                case 3: return FromRgb(H(0), H(1), H(2));
                case 4: return FromRgba(H(1), H(2), H(3), H(0));
                case 6: return FromRgb(HH(0), HH(2), HH(4));
                case 8: return FromRgba(HH(2), HH(4), HH(6), HH(0));
                default: throw new FormatException($"Cannot convert \"#{hex}\" into Xamarin.Forms.Color");
            }
        }

        public bool Equals(Color other) => _mode == other._mode && (_mode == ColorMode.Default || (_r == other._r && _g == other._g && _b == other._b && _a == other._a));
        public override bool Equals(object obj) => obj is Color c && Equals(c);
        public override int GetHashCode() => HashCode.Combine(_r, _g, _b, _a, _mode);
        public static bool operator ==(Color a, Color b) => a.Equals(b);
        public static bool operator !=(Color a, Color b) => !a.Equals(b);
        public override string ToString() => IsDefault ? "[Color: Default]" : string.Format(CultureInfo.InvariantCulture, "[Color: A={0}, R={1}, G={2}, B={3}]", A, R, G, B);

        public static readonly Color Transparent = FromRgba(255, 255, 255, 0);
        public static readonly Color Black = FromRgb(0, 0, 0);
        public static readonly Color White = FromRgb(255, 255, 255);
        public static readonly Color Red = FromRgb(255, 0, 0);
        public static readonly Color LightGray = FromRgb(211, 211, 211);
    }

    public partial class ColorTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            value = value?.Trim();
            if (string.IsNullOrEmpty(value))
                throw new InvalidOperationException("Cannot convert \"\" into Xamarin.Forms.Color");
            if (value.StartsWith("#", StringComparison.Ordinal))
                return Color.FromHex(value);
            if (value.StartsWith("Color.", StringComparison.Ordinal))
                value = value.Substring(6);
            if (string.Equals(value, "Default", StringComparison.OrdinalIgnoreCase))
                return Color.Default;
            // This stub reads only hex strings, Default and the names of public static Color
            // fields. Xamarin.Forms also parses forms such as rgb(...), rgba(...), hsl(...) and
            // hsla(...), which throw InvalidOperationException here.
            FieldInfo field = typeof(Color).GetField(value, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (field != null && field.FieldType == typeof(Color))
                return field.GetValue(null);
            throw new InvalidOperationException($"Cannot convert \"{value}\" into Xamarin.Forms.Color");
        }
    }

    [TypeConverter(typeof(ThicknessTypeConverter))]
    public partial struct Thickness : IEquatable<Thickness>
    {
        public Thickness(double uniformSize) : this(uniformSize, uniformSize, uniformSize, uniformSize) { }
        public Thickness(double horizontalSize, double verticalSize) : this(horizontalSize, verticalSize, horizontalSize, verticalSize) { }
        public Thickness(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }

        public static implicit operator Thickness(double uniformSize) => new Thickness(uniformSize);
        public bool Equals(Thickness o) => Left == o.Left && Top == o.Top && Right == o.Right && Bottom == o.Bottom;
        public override bool Equals(object obj) => obj is Thickness t && Equals(t);
        public override int GetHashCode() => HashCode.Combine(Left, Top, Right, Bottom);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", Left, Top, Right, Bottom);
    }

    public partial class ThicknessTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            // Only comma lists of 1, 2 or 4 numbers are read. A space-separated value such as "1
            // 2" throws FormatException from double.Parse, and a null value throws
            // NullReferenceException. Xamarin.Forms also reads space-separated lists and reports
            // bad input with InvalidOperationException.
            string[] p = value.Split(',');
            double D(int i) => double.Parse(p[i], NumberStyles.Number, CultureInfo.InvariantCulture);
            switch (p.Length)
            {
                case 1: return new Thickness(D(0));
                case 2: return new Thickness(D(0), D(1));
                case 4: return new Thickness(D(0), D(1), D(2), D(3));
                default: throw new InvalidOperationException($"Cannot convert \"{value}\" into Xamarin.Forms.Thickness");
            }
        }
    }

    public enum GridUnitType { Absolute, Star, Auto }

    [TypeConverter(typeof(GridLengthTypeConverter))]
    public partial struct GridLength : IEquatable<GridLength>
    {
        public static GridLength Auto => new GridLength(1, GridUnitType.Auto);
        public static GridLength Star => new GridLength(1, GridUnitType.Star);

        public GridLength(double value) : this(value, GridUnitType.Absolute) { }
        public GridLength(double value, GridUnitType type)
        {
            if (value < 0 || double.IsNaN(value))
                throw new ArgumentException("value is less than 0 or is not a number", nameof(value));
            Value = value;
            GridUnitType = type;
        }

        public double Value { get; }
        public GridUnitType GridUnitType { get; }

        public static implicit operator GridLength(double absoluteValue) => new GridLength(absoluteValue);
        public bool Equals(GridLength o) => Value == o.Value && GridUnitType == o.GridUnitType;
        public override bool Equals(object obj) => obj is GridLength g && Equals(g);
        public override int GetHashCode() => HashCode.Combine(Value, GridUnitType);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0}.{1}", Value, GridUnitType);
    }

    public partial class GridLengthTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            value = value.Trim();
            if (string.Equals(value, "auto", StringComparison.OrdinalIgnoreCase))
                return GridLength.Auto;
            if (value == "*")
                return GridLength.Star;
            if (value.EndsWith("*", StringComparison.Ordinal))
                return new GridLength(double.Parse(value.Substring(0, value.Length - 1), NumberStyles.Number, CultureInfo.InvariantCulture), GridUnitType.Star);
            return new GridLength(double.Parse(value, NumberStyles.Number, CultureInfo.InvariantCulture));
        }
    }

    public enum LayoutAlignment { Start, Center, End, Fill }

    [TypeConverter(typeof(LayoutOptionsConverter))]
    public partial struct LayoutOptions
    {
        public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
        public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);

        public LayoutOptions(LayoutAlignment alignment, bool expands)
        {
            Alignment = alignment;
            Expands = expands;
        }

        public LayoutAlignment Alignment { get; set; }
        public bool Expands { get; set; }
    }

    public sealed partial class LayoutOptionsConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            string name = value.Trim();
            if (name.StartsWith("LayoutOptions.", StringComparison.Ordinal))
                name = name.Substring(14);
            FieldInfo field = typeof(LayoutOptions).GetField(name, BindingFlags.Public | BindingFlags.Static);
            if (field == null)
                throw new InvalidOperationException($"Cannot convert \"{value}\" into Xamarin.Forms.LayoutOptions");
            return field.GetValue(null);
        }
    }

    public partial struct Point : IEquatable<Point>
    {
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }

        public bool Equals(Point o) => X == o.X && Y == o.Y;
        public override bool Equals(object obj) => obj is Point p && Equals(p);
        public override int GetHashCode() => HashCode.Combine(X, Y);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{{X={0} Y={1}}}", X, Y);
    }
}
