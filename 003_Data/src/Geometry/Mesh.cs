using System;
using System.Collections.Generic;
using System.Linq;
using MessagePack;

namespace Data.Geometry
{
    [MessagePackObject]
    public class Mesh
    {
        [Key(0)] public List<Vector3d> Vertices { get; set; }

        [Key(1)] public List<int[]> Faces { get; set; }

        [Key(2)] public List<Color> Colors { get; set; }

        public Mesh()
        {
            Vertices = [];
            Faces = [];
            Colors = [];
        }

        public Mesh(List<Vector3d> vertices, List<int[]> faces, List<Color> colors = null)
        {
            Vertices = vertices ?? [];
            Faces = faces ?? [];
            // When colors are omitted, one null entry is created per vertex, which keeps Colors
            // aligned with Vertices.
            Colors = colors ?? [..new Color[Vertices.Count]];
        }

        /// <summary>
        /// Adds the vertex and its color together so the two lists stay the same length. A null
        /// color becomes opaque white.
        /// </summary>
        public void AddVertex(Vector3d vertex, Color color = null)
        {
            Vertices.Add(vertex);
            Colors.Add(color ?? new Color(1f, 1f, 1f, 1f));
        }

        public void AddFace(int[] face)
        {
            // Faces are index arrays with at least three entries. The indices are not checked
            // against Vertices.
            if (face.Length < 3)
            {
                throw new ArgumentException("一个面至少需要三个顶点。");
            }

            Faces.Add(face);
        }

        public override string ToString()
        {
            return $"Mesh(Vertices: {Vertices.Count}, Faces: {Faces.Count}, Colors: {Colors.Count})";
        }

        public static bool operator ==(Mesh a, Mesh b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (a is null || b is null) return false;

            // Faces compare with the default array equality, which is by reference. Two meshes
            // with identical but separate face arrays are not equal.
            return a.Vertices.SequenceEqual(b.Vertices) &&
                   a.Faces.SequenceEqual(b.Faces) &&
                   a.Colors.SequenceEqual(b.Colors);
        }

        public static bool operator !=(Mesh a, Mesh b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is Mesh mesh && this == mesh;
        }

        /// <summary>
        /// This uses the list reference hashes, not the contents. Meshes that are equal by == can
        /// therefore hash differently.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hash = 17;
                hash = hash * 23 + Vertices.GetHashCode();
                hash = hash * 23 + Faces.GetHashCode();
                hash = hash * 23 + Colors.GetHashCode();
                return hash;
            }
        }
    }
}
