/*
 * A plain pair of floats that MessagePack writes as the array [X, Y] by its keys; with no equality
 * overrides, == compares references.
 */
using MessagePack;

namespace Data.Geometry
{
    [MessagePackObject]
    public class Vector2d
    {
        [Key(0)] public float X { get; set; }
        [Key(1)] public float Y { get; set; }

        public Vector2d(float x, float y)
        {
            X = x;
            Y = y;
        }
    }
}
