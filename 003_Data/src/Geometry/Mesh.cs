/*
 * Indexed triangle-or-polygon mesh serialized with MessagePack: a vertex list, faces as arrays of
 * vertex indices, and one color per vertex. Colors are kept parallel to Vertices by the
 * constructors and AddVertex, while AddFace only checks that a face has at least three indices.
 * Equality and hashing compare contents, so two separately built meshes with the same data are
 * equal and hash alike.
 */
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
            // With no colors given, one null entry per vertex is created so Colors.Count matches
            // Vertices.Count; for 4 vertices that is 4 nulls.
            Colors = colors ?? [..new Color[Vertices.Count]];
        }

        public void AddVertex(Vector3d vertex, Color color = null)
        {
            Vertices.Add(vertex);
            // Adding a vertex always adds a color, defaulting to opaque white (1,1,1,1), keeping
            // the two lists the same length.
            Colors.Add(color ?? new Color(1f, 1f, 1f, 1f));
        }

        public void AddFace(int[] face)
        {
            // Only the count is checked; indices are not checked against the vertex list.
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
            // Vertices and colors compare element by element with their own equality, in order.
            if (a is null || b is null) return false;

            // Faces compare by their indices, so separate but identical face arrays are equal.
            return a.Vertices.SequenceEqual(b.Vertices) &&
                   a.Faces.Count == b.Faces.Count && a.Faces.Zip(b.Faces, (x, y) => x.SequenceEqual(y)).All(equal => equal) &&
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
        /// Hashes the contents, so meshes that are equal by == hash the same.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hash = 17;
                // Null vertices and colors contribute 0, so lists holding nulls can still be
                // hashed; an empty mesh hashes to 17.
                foreach (var vertex in Vertices) hash = hash * 23 + (vertex?.GetHashCode() ?? 0);
                // Face indices feed the hash directly, matching how == compares faces by their
                // indices.
                foreach (var face in Faces) foreach (var index in face) hash = hash * 23 + index;
                foreach (var color in Colors) hash = hash * 23 + (color?.GetHashCode() ?? 0);
                return hash;
            }
        }
    }
}
