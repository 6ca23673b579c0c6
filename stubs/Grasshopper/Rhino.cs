// Stand-in for the host's SDK: the RhinoCommon pieces that Rhino3dm lacks. The renderer is not
// rebuilt: DisplayPipeline only records what each draw call was given, so that a host can report
// what a preview drew.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino.Geometry;

namespace Rhino
{
    public static class RhinoApp
    {
        /// <summary>Rhino's command line: here the console.</summary>
        public static void WriteLine(string message) => Console.WriteLine(message);
    }
}

namespace Rhino.Display
{
    public enum PointStyle
    {
        Simple
    }

    public class DisplayMaterial
    {
        public DisplayMaterial(Color diffuse) => Diffuse = diffuse;

        public Color Diffuse { get; }
    }

    public class DisplayPipeline
    {
        /// <summary>Every draw call in order: its kind, the geometry it was given and the colour.</summary>
        public List<(string Kind, object Geometry, Color Color)> Drawn { get; } = new();

        public void DrawLine(Line line, Color color, int thickness) => Drawn.Add(("Line", line, color));

        public void DrawLines(IEnumerable<Line> lines, Color color, int thickness) => Drawn.Add(("Lines", lines.ToArray(), color));

        public void DrawPoint(Point3d point, PointStyle style, int radius, Color color) => Drawn.Add(("Point", point, color));

        public void DrawArrow(Line line, Color color) => Drawn.Add(("Arrow", line, color));

        public void DrawMeshShaded(Mesh mesh, DisplayMaterial material) => Drawn.Add(("Mesh", mesh, material.Diffuse));
    }
}

namespace Rhino.Geometry
{
    public static class MeshCylinderExtension
    {
        extension(Mesh)
        {
            /// <summary>
            /// The side of the cylinder: vertical + 1 rings of around vertices, joined by quads.
            /// </summary>
            public static Mesh CreateFromCylinder(Cylinder cylinder, int vertical, int around)
            {
                var mesh = new Mesh();
                for (int i = 0; i <= vertical; i++)
                {
                    var ring = cylinder.CircleAt(cylinder.Height1 + (cylinder.Height2 - cylinder.Height1) * i / vertical);
                    for (int j = 0; j < around; j++)
                        mesh.Vertices.Add(ring.PointAt(2 * Math.PI * j / around));
                }
                for (int i = 0; i < vertical; i++)
                    for (int j = 0; j < around; j++)
                        mesh.Faces.AddFace(i * around + j, i * around + (j + 1) % around,
                            (i + 1) * around + (j + 1) % around, (i + 1) * around + j);
                mesh.Normals.ComputeNormals();
                return mesh;
            }
        }
    }
}
