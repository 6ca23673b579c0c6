/*
 * Converts the Data.Geometry vector and quaternion types into Rhino geometry: a vector becomes a
 * point with the same coordinates, and a quaternion becomes a rotation Transform.
 */
using System;
using Data.Geometry;
using Rhino.Geometry;
using Vector3d = Data.Geometry.Vector3d;
using Quaternion = Data.Geometry.Quaternion;
using Transform = Rhino.Geometry.Transform;

namespace RhinoData
{
    static class Utils
    {
        public static Point3d ToPoint3d(this Vector3d vector)
        {
            return new Point3d(vector.X, vector.Y, vector.Z);
        }

        public static Transform ToTransform(this Quaternion quaternion)
        {
            // The matrix terms below assume a unit quaternion, and normalizing first keeps scaling
            // out of the result.
            var q = quaternion.Normalize();
            double x = q.X;
            double y = q.Y;
            double z = q.Z;
            double w = q.W;
            double x2 = x * x;
            double y2 = y * y;
            double z2 = z * z;
            double xy = x * y;
            double xz = x * z;
            double yz = y * z;
            double wx = w * x;
            double wy = w * y;
            double wz = w * z;

            // 构造旋转矩阵
            var m = new Transform(1.0);
            // Only the 3x3 rotation block is set, and starting from the identity leaves no
            // translation. Example: (x,y,z,w) = (0,0,sqrt(0.5),sqrt(0.5)) gives M00=0, M01=-1,
            // M10=1, M11=0 and M22=1, a 90 degree turn about Z.
            m.M00 = 1 - 2 * (y2 + z2);
            m.M01 = 2 * (xy - wz);
            m.M02 = 2 * (xz + wy);
            m.M10 = 2 * (xy + wz);
            m.M11 = 1 - 2 * (x2 + z2);
            m.M12 = 2 * (yz - wx);
            m.M20 = 2 * (xz - wy);
            m.M21 = 2 * (yz + wx);
            m.M22 = 1 - 2 * (x2 + y2);
            return m;
        }
    }
}
