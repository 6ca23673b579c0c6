using MessagePack;

namespace Data.Geometry
{
    /// <summary>
    /// Wire layout: [R, G, B, A] as floats, each channel from 0 to 1.
    /// </summary>
    [MessagePackObject]
    public class Color
    {
        [Key(0)] public float R { get; set; }
        [Key(1)] public float G { get; set; }
        [Key(2)] public float B { get; set; }
        [Key(3)] public float A { get; set; }

        public Color(float r, float g, float b, float a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public override string ToString()
        {
            return $"Color({R}, {G}, {B}, {A})";
        }

        /// <summary>
        /// Equality is by value on all four channels, so Mesh can compare its Colors by value.
        /// </summary>
        public static bool operator ==(Color a, Color b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (a is null || b is null) return false;
            return a.R == b.R && a.G == b.G && a.B == b.B && a.A == b.A;
        }

        public static bool operator !=(Color a, Color b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is Color color && this == color;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hash = 17;
                hash = hash * 23 + R.GetHashCode();
                hash = hash * 23 + G.GetHashCode();
                hash = hash * 23 + B.GetHashCode();
                hash = hash * 23 + A.GetHashCode();
                return hash;
            }
        }
    }
}
