using System;
using System.Text.Json.Serialization;
using MessagePack;

namespace Data.Geometry
{
    /// <summary>
    /// Wire layout: [X, Y, Z, W], with W last.
    /// </summary>
    [MessagePackObject]
    public class Quaternion
    {
        [Key(0)] public float X { get; set; }
        [Key(1)] public float Y { get; set; }
        [Key(2)] public float Z { get; set; }
        [Key(3)] public float W { get; set; }

        [JsonConstructor]
        public Quaternion(float x, float y, float z, float w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }

        /// <summary>
        /// 由欧拉角（弧度）构造：先绕 X 轴，再绕 Y 轴，最后绕 Z 轴旋转。
        /// </summary>
        public Quaternion(float rX, float rY, float rZ)
        {
            double cx = Math.Cos(rX / 2.0), sx = Math.Sin(rX / 2.0);
            double cy = Math.Cos(rY / 2.0), sy = Math.Sin(rY / 2.0);
            double cz = Math.Cos(rZ / 2.0), sz = Math.Sin(rZ / 2.0);
            X = (float)(sx * cy * cz - cx * sy * sz);
            Y = (float)(cx * sy * cz + sx * cy * sz);
            Z = (float)(cx * cy * sz - sx * sy * cz);
            W = (float)(cx * cy * cz + sx * sy * sz);
        }

        /// <summary>
        /// Returns this quaternion scaled to length 1.
        /// </summary>
        public Quaternion Normalize()
        {
            var length = (float)Math.Sqrt(X * X + Y * Y + Z * Z + W * W);
            return new Quaternion(X / length, Y / length, Z / length, W / length);
        }

        /// <summary>
        /// 用该（单位）四元数旋转一个点：q · v · q*。
        /// </summary>
        public Vector3d Rotate(Vector3d point)
        {
            // t = 2 (q.xyz × v); v' = v + w t + q.xyz × t
            float tx = 2 * (Y * point.Z - Z * point.Y);
            float ty = 2 * (Z * point.X - X * point.Z);
            float tz = 2 * (X * point.Y - Y * point.X);
            return new Vector3d(
                point.X + W * tx + (Y * tz - Z * ty),
                point.Y + W * ty + (Z * tx - X * tz),
                point.Z + W * tz + (X * ty - Y * tx));
        }

        /// <summary>
        /// Hamilton product: a * b applies b first, then a.
        /// </summary>
        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.W * b.X + a.X * b.W + a.Y * b.Z - a.Z * b.Y,
                a.W * b.Y - a.X * b.Z + a.Y * b.W + a.Z * b.X,
                a.W * b.Z + a.X * b.Y - a.Y * b.X + a.Z * b.W,
                a.W * b.W - a.X * b.X - a.Y * b.Y - a.Z * b.Z);
        }

        public override string ToString()
        {
            return $"Quaternion({X}, {Y}, {Z}, {W})";
        }
    }
}
