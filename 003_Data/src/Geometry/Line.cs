/*
 * Line segment between two points, serialized with MessagePack, with length, text form and value
 * equality.
 */
using MessagePack;

namespace Data.Geometry
{
    [MessagePackObject]
    public class Line
    {
        [Key(0)] public Vector3d Start { get; set; }
        [Key(1)] public Vector3d End { get; set; }

        public Line()
        {
            Start = new Vector3d();
            End = new Vector3d();
        }

        public Line(Vector3d start, Vector3d end)
        {
            Start = start;
            End = end;
        }

        public float Length()
        {
            // Length is the magnitude of the End − Start vector, so a segment from (0,0,0) to
            // (3,4,0) has length 5.
            return (End - Start).Magnitude();
        }

        public override string ToString()
        {
            return $"Line(Start: {Start}, End: {End})";
        }

        public static bool operator ==(Line a, Line b)
        {
            // Two null references compare equal here; one null and one non-null compare unequal.
            if (ReferenceEquals(a, b)) return true;
            if (a is null || b is null) return false;
            return a.Start == b.Start && a.End == b.End;
        }

        public static bool operator !=(Line a, Line b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            // Equals defers to ==, so Equals and the operators always agree.
            return obj is Line line && this == line;
        }

        public override int GetHashCode()
        {
            // The 17/23 multiply-and-add combines both endpoint hashes; unchecked lets the product
            // wrap instead of throwing on overflow.
            unchecked
            {
                var hash = 17;
                hash = hash * 23 + Start.GetHashCode();
                hash = hash * 23 + End.GetHashCode();
                return hash;
            }
        }
    }
}
