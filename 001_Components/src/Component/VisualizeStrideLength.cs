/*
 * Colors the pose lines of each stride by its stride length, and outputs the lengths.
 * SolveInstance copies PoseLines into a line-only tree and stops with an error on any other item.
 * For each non-empty StrideIndices branch it then measures a length from two foot points and that
 * stride's orientation, picks a color, and gathers the lines of every listed frame into an output
 * branch under the stride's path. The lines and colors stay in fields so DrawViewportWires can
 * redraw them, pairing the i-th branch with the i-th color.
 */
using System;
using System.Linq;
using System.Drawing;
using Rhino;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;
using RhinoData;
using Components.Properties;

namespace Components.Component
{
    public class VisualizeStrideLength : GH_Component
    {

        /// <summary>
        /// Lines per stride from the last solve that got past validation.
        /// </summary>
        private GH_Structure<GH_Line> _cachedVisualLines = new GH_Structure<GH_Line>();
        /// <summary>
        /// One color per stride branch, in the same order as _cachedVisualLines.
        /// </summary>
        private System.Collections.Generic.List<Color> _cachedColors = new System.Collections.Generic.List<Color>();
        private System.Collections.Generic.List<double> _cachedLengths = new System.Collections.Generic.List<double>();

        public VisualizeStrideLength()
          : base("StrideLengthVisualizer", "SLV",
              "可视化步幅长度（颜色映射在0.8-1.8米内变化，小于0.8米固定为蓝色，大于1.8米固定为红色）",
              "BodyAnalytics", "Processing")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("StrideIndices", "SI", "步幅的帧索引", GH_ParamAccess.tree);
            pManager.AddGeometryParameter("PoseLines", "PL", "身体数据的线段模型", GH_ParamAccess.tree);
            // Read by branch position: stride i uses branch {i}, which needs at least three points
            // because items 0 and 2 are read.
            pManager.AddPointParameter("StrideFootPoints", "SFP", "步幅的落脚点", GH_ParamAccess.tree);
            // One vector per stride branch position; its length scales the measured stride length.
            pManager.AddVectorParameter("StrideOrientations", "SO", "步幅的方向", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("StrideLengths", "SL", "每一步的步幅长度", GH_ParamAccess.list);
            pManager.AddLineParameter("VisualLines", "VL", "可视化的线条", GH_ParamAccess.tree);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<GH_Integer> strideTree;
            GH_Structure<IGH_GeometricGoo> poseTree;
            GH_Structure<GH_Point> footPointsTree;
            var orientations = new System.Collections.Generic.List<Vector3d>();
            if (!DA.GetDataTree(0, out strideTree)) return;
            if (!DA.GetDataTree(1, out poseTree)) return;
            if (!DA.GetDataTree(2, out footPointsTree)) return;
            // Missing inputs end the solve before the caches reset, leaving the old preview.
            if (!DA.GetDataList(3, orientations)) return;

            var extractedPoseTree = new GH_Structure<GH_Line>();

            for (int i = 0; i < poseTree.PathCount; i++)
            {
                var path = poseTree.Paths[i];

                var branchItems = poseTree.get_Branch(path);

                foreach (var goo in branchItems)
                {
                    if (goo is GH_Line glLine)
                    {
                        extractedPoseTree.Append(glLine, path);
                    }
                    else
                    {
                        // A non-line item aborts the whole solve, and the outputs stay unset.
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                            $"PoseLines 输入第 {path} 分支中含有非 Line 类型的数据（实际为 {goo?.TypeName ?? "null"}）。请检查输入！");
                        return;
                    }
                }
            }
            _cachedVisualLines = new GH_Structure<GH_Line>();
            _cachedColors = new System.Collections.Generic.List<Color>();
            _cachedLengths = new System.Collections.Generic.List<double>();
            for (int i = 0; i < strideTree.PathCount; i++)
            {
                GH_Path path = strideTree.Paths[i];
                var strideIndices = strideTree.get_Branch(path).Cast<GH_Integer>().ToList();
                // Empty stride branches are skipped entirely, which keeps the lengths, colors and
                // output branches the same length.
                if(strideIndices.Count>=1)
                {
                    // Uses the branch position i, not the stride's path, to pick the orientation
                    // and foot points, so the foot-point tree and orientation list must be ordered
                    // like the stride branches.
                    var orientation = orientations[i];
                    // Items 0 and 2 of branch {i} are the two ends of the measured stride.
                    var startFootPoint = footPointsTree.get_DataItem(new GH_Path(i), 0).Value;
                    var nextStartFootPoint = footPointsTree.get_DataItem(new GH_Path(i), 2).Value;
                    // The point difference is dotted with the orientation: from (0,0,0) to
                    // (1.3,0.2,0) with orientation (1,0,0) this gives 1.3. It is the true distance
                    // along that direction only for a unit vector, and a step against the
                    // orientation gives a negative length, which is colored blue.
                    double strideLength = (nextStartFootPoint - startFootPoint) * orientation;
                    _cachedLengths.Add(strideLength);
                    Color strideColor;
                    if (strideLength < 0.8)
                        strideColor = Color.Blue;
                    else if (strideLength > 1.8)
                        strideColor = Color.Red;
                    else
                    {
                        // A length of 1.3 gives t = 0.5.
                        double t = (strideLength - 0.8) / (1.8 - 0.8);
                        int r = (int)(255 * t);
                        int g = (int)(255 * (1 - t));
                        // r feeds red and g feeds blue: t = 0.5 gives (127,60,127), while 0.8
                        // gives (0,60,255) and 1.8 gives (255,60,0).
                        strideColor = Color.FromArgb(r, 60, g);
                    }
                    _cachedColors.Add(strideColor);
                    // 每个颜色都有自己的线分支（即使没有线），绘制时按位置配对
                    _cachedVisualLines.EnsurePath(path);
                    foreach (var strideIndex in strideIndices)
                    {
                        // The frame number becomes the path {n}; missing frames add nothing.
                        var indexPath = new GH_Path(strideIndex.Value);
                        if (extractedPoseTree.PathExists(indexPath))
                        {
                            foreach (GH_Line ghLine in extractedPoseTree.get_Branch(indexPath).OfType<GH_Line>().ToList())
                            {
                                _cachedVisualLines.Append(ghLine, path);
                            }
                        }
                    }
                }
            }
            DA.SetDataList(0, _cachedLengths);
            DA.SetDataTree(1, _cachedVisualLines);
        }

        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            for (int i = 0; i < _cachedVisualLines.PathCount; i++)
            {
                GH_Path path = _cachedVisualLines.Paths[i];
                var items = _cachedVisualLines.get_Branch(path).Cast<GH_Line>().ToList();
                // Red is the fallback when there are fewer colors than branches.
                Color col = _cachedColors.Count > i ? _cachedColors[i] : Color.Red;
                foreach (GH_Line gl in items)
                {
                    // Each line is drawn 2 pixels wide in its stride color.
                    args.Display.DrawLine(gl.Value, col, 2);
                }
            }
        }
        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
   
        }

        public override bool IsPreviewCapable => true;

        protected override Bitmap Icon => Resources.sl;

        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        public override Guid ComponentGuid => new Guid("BE65F10D-06B8-4A92-A062-7460F1E023DF");
    }
}
