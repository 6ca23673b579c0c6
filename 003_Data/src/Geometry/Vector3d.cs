/*
 * A mutable three-float vector that MessagePack writes as an array by its integer keys. Its
 * arithmetic operators return new instances and leave their operands unchanged. Equality and
 * hashing both go by the exact component values.
 */
using System;
using MessagePack;

namespace Data.Geometry
{
    /// <summary>
    /// Wire layout: [X, Y, Z] as 32-bit floats, the same as Vector3dFormatter writes. The JSON
    /// recordings hold it as {"X":…,"Y":…,"Z":…}.
    /// </summary>
    [MessagePackObject]
    public class Vector3d
    {
        [Key(0)] public float X { get; set; }
        [Key(1)] public float Y { get; set; }
        [Key(2)] public float Z { get; set; }

        public Vector3d()
        {
        }

        public Vector3d(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// 向量的欧几里得长度，例如 (3,4,0) 为 5。
        /// </summary>
        public float Magnitude()
        {
            // Squares are summed in float before the root, so a component above about 1.8e19 makes
            // the sum overflow to infinity.
            return (float)Math.Sqrt(X * X + Y * Y + Z * Z);
        }

        public static Vector3d operator +(Vector3d a, Vector3d b)
        {
            return new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        }

        public static Vector3d operator -(Vector3d a, Vector3d b)
        {
            return new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        /// <summary>
        /// Only vector * scalar is defined; scalar * vector does not compile.
        /// </summary>
        public static Vector3d operator *(Vector3d v, float scale)
        {
            return new Vector3d(v.X * scale, v.Y * scale, v.Z * scale);
        }

        public override string ToString()
        {
            return $"({X}, {Y}, {Z})";
        }

        /// <summary>
        /// Equality is by value, component by component.
        /// </summary>
        public static bool operator ==(Vector3d a, Vector3d b)
        {
            // Checking the reference first makes two nulls equal, and makes v == v true even when
            // a component is NaN, which the float comparison below would reject.
            if (ReferenceEquals(a, b)) return true;
            if (a is null || b is null) return false;
            return a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        }

        public static bool operator !=(Vector3d a, Vector3d b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is Vector3d vector && this == vector;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Unchecked lets the multiply-and-add wrap on overflow instead of throwing.
                var hash = 17;
                hash = hash * 23 + X.GetHashCode();
                hash = hash * 23 + Y.GetHashCode();
                hash = hash * 23 + Z.GetHashCode();
                return hash;
            }
        }
    }
}
