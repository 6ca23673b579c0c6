/*
 * Wraps a RhinoGeneralBody as Grasshopper data and previews it as a box, a column and a heading
 * arrow. The wire pass outlines the eight-corner BoundingBox list and draws an arrow from Position
 * along Orientation. The mesh pass fills the same corners as a translucent green box and turns
 * BoundingColumn into a translucent blue mesh. Both passes return early when there is no value.
 */
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Display;
using Rhino.Geometry;
using RhinoData;

namespace Components.GHData
{
    public class GHGeneralBody : GH_Goo<RhinoGeneralBody>, IGH_PreviewData
    {
        public GHGeneralBody()
        {
        }

        public GHGeneralBody(RhinoGeneralBody internal_data) : base(internal_data) { }
        public GHGeneralBody(GH_Goo<RhinoGeneralBody> other) : base(other) { }

        /// <summary>
        /// Always true, so the parameter counts every non-null item when it sizes its clipping box.
        /// </summary>
        public override bool IsValid => true;
        public override string TypeName => "一级尺度：抽象的人体数据";
        public override string TypeDescription => "来自Zed的其中一个人体数据的一级尺度";
        public override IGH_Goo Duplicate()
        {
            return new GHGeneralBody(Value.Duplicate());
        }

        public override string ToString()
        {
            return $"Body {Value.Id}";
        }

        public void DrawViewportWires(GH_PreviewWireArgs args)
        {
            if (Value == null)
                return;

            // 绘制边界框
            if (Value.BoundingBox != null && Value.BoundingBox.Count == 8)
            {
                // Corners 0 to 3 form one face loop (0-1-3-2) and corners 4 to 7 the opposite
                // loop, with corner i linked to corner i+4, so the list order must follow that
                // layout. The check for exactly 8 corners keeps these fixed indices in range.
                var lines = new List<Line>
                {
                    new Line(Value.BoundingBox[0], Value.BoundingBox[1]),
                    new Line(Value.BoundingBox[1], Value.BoundingBox[3]),
                    new Line(Value.BoundingBox[3], Value.BoundingBox[2]),
                    new Line(Value.BoundingBox[2], Value.BoundingBox[0]),
                    
                    new Line(Value.BoundingBox[4], Value.BoundingBox[5]),
                    new Line(Value.BoundingBox[5], Value.BoundingBox[7]),
                    new Line(Value.BoundingBox[7], Value.BoundingBox[6]),
                    new Line(Value.BoundingBox[6], Value.BoundingBox[4]),
                    
                    new Line(Value.BoundingBox[0], Value.BoundingBox[4]),
                    new Line(Value.BoundingBox[1], Value.BoundingBox[5]),
                    new Line(Value.BoundingBox[2], Value.BoundingBox[6]),
                    new Line(Value.BoundingBox[3], Value.BoundingBox[7])
                };
                args.Pipeline.DrawLines(lines, args.Color, args.Thickness);
            }
            
            if (Value.Orientation.IsValid)
            {
                // 绘制位置
                if (Value.Position.IsValid)
                {
                    var pos = Value.Position;
                    // The arrow is half as long as the Orientation vector: Position (0,0,1) with
                    // Orientation (1,0,0) ends at (0.5,0,1).
                    var tip = pos + Value.Orientation * 0.5;
                    args.Pipeline.DrawArrow(new Line(pos,tip),args.Color);
                }
            }
        }

        public void DrawViewportMeshes(GH_PreviewMeshArgs args)
        {
            if (Value == null)
                return;

            // 绘制边界框
            if (Value.BoundingBox != null && Value.BoundingBox.Count == 8)
            {
                var boundingBoxMesh = new Mesh();
                foreach (var vertex in Value.BoundingBox)
                {
                    boundingBoxMesh.Vertices.Add(vertex);
                }
                // The six quads reuse the wire layout, two faces from the 0-3 and 4-7 loops and
                // four sides joining them, which works because mesh vertex i is BoundingBox[i].
                boundingBoxMesh.Faces.AddFace(0, 1, 3, 2);
                boundingBoxMesh.Faces.AddFace(4, 5, 7, 6);
                boundingBoxMesh.Faces.AddFace(0, 4, 6, 2);
                boundingBoxMesh.Faces.AddFace(1, 5, 7, 3);
                boundingBoxMesh.Faces.AddFace(2, 6, 7, 3);
                boundingBoxMesh.Faces.AddFace(0, 4, 5, 1);
                // Normals are computed so the shaded display can light the faces, and Compact then
                // drops unused mesh elements.
                boundingBoxMesh.Normals.ComputeNormals();
                boundingBoxMesh.Compact();
                // An alpha of 100 out of 255 keeps the green box see-through, so the column inside
                // it stays visible.
                args.Pipeline.DrawMeshShaded(boundingBoxMesh, new DisplayMaterial(Color.FromArgb(100, 0, 255, 0)));
            }
            
            // 绘制包围柱
            if (Value.BoundingColumn.IsValid)
            {
                // 由圆柱创建网格
                var boundingColumnMesh = Mesh.CreateFromCylinder(Value.BoundingColumn,12,12);
                // The two 12s are the divisions along and around the cylinder, and the same alpha
                // of 100 makes this mesh a translucent blue.
                args.Pipeline.DrawMeshShaded(boundingColumnMesh, new DisplayMaterial(Color.FromArgb(100, 0, 0, 255)));
            }
        }

        public BoundingBox ClippingBox
        {
            get
            {
                BoundingBox clippingBox = new BoundingBox();
                // Each corner is unioned into the box, and the loop is skipped when Value or its
                // corner list is null.
                if (Value != null && Value.BoundingBox != null)
                {
                    foreach (var vertex in Value.BoundingBox)
                    {
                        clippingBox.Union(vertex);
                    }
                }
                return clippingBox;
            }
        }
    }
}
