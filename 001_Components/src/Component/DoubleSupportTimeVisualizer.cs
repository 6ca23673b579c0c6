/*
 * Colors the pose lines of each double-support phase by how long the phase lasts, and outputs
 * those durations. SolveInstance first copies PoseLines into a tree that holds only lines, and
 * stops with an error on any other item. For each DoubleSupportFrames branch it then works out a
 * duration (frame count divided by frame rate) and a color, and gathers the lines of every listed
 * frame into an output branch with the same path. The lines and colors stay in fields so
 * DrawViewportWires can redraw them, pairing the i-th line branch with the i-th color.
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
    public class DoubleSupportTimeVisualizer : GH_Component
    {
        /// <summary>
        /// Lines grouped per double-support branch from the last solve that got past validation;
        /// DrawViewportWires reads them.
        /// </summary>
        private GH_Structure<GH_Line> _cachedVisualLines = new GH_Structure<GH_Line>();
        /// <summary>
        /// One color per branch of _cachedVisualLines, in the same order, so drawing can pair them
        /// by index.
        /// </summary>
        private System.Collections.Generic.List<Color> _cachedColors = new System.Collections.Generic.List<Color>();
        private System.Collections.Generic.List<double> _cachedDurations = new System.Collections.Generic.List<double>();

        public DoubleSupportTimeVisualizer()
          : base("DoubleSupportTimeVisualizer", "DST",
              "可视化双支撑时间（颜色映射在0.1-0.3秒内变化，小于0.1秒固定为红色，大于0.3秒固定为蓝色）",
              "BodyAnalytics", "Processing")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // A frame's lines must sit in a branch whose path is the single index of the frame
            // number, e.g. {12}, because frames are looked up by that path later.
            pManager.AddGeometryParameter("PoseLines", "PL", "身体数据的线段模型", GH_ParamAccess.tree);
            // Each branch is one double-support phase; the count of frame numbers sets the
            // duration, while the numbers themselves pick the lines.
            pManager.AddIntegerParameter("DoubleSupportFrames", "DSF", "双支撑帧的序号", GH_ParamAccess.tree);
            pManager.AddIntegerParameter("FrameRate", "FPS", "帧率", GH_ParamAccess.item, 30);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {

            pManager.AddGeometryParameter("VisualizedLines", "VL", "可视化的双支撑帧线段模型", GH_ParamAccess.tree);
            pManager.AddNumberParameter("Durations", "D", "每一段停留的时间", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<IGH_GeometricGoo> poseTree;
            GH_Structure<GH_Integer> doubleSupportTree = new GH_Structure<GH_Integer>();
            int frameRate = 60;
            // A missing input ends the solve before the caches are reset, so the preview keeps
            // showing the previous result.
            if (!DA.GetDataTree(0, out poseTree)) return;
            if (!DA.GetDataTree(1, out doubleSupportTree)) return;
            if (!DA.GetData(2, ref frameRate)) return;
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
                        // One non-line item anywhere aborts the solve, leaving the outputs unset
                        // and the earlier preview in place.
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                            $"PoseLines 输入第 {path} 分支中含有非 Line 类型的数据（实际为 {goo?.TypeName ?? "null"}）。请检查输入！");
                        return;
                    }
                }
            }
            // New objects are made on each solve that reaches this point, so every such solve
            // starts from empty caches.
            _cachedVisualLines = new GH_Structure<GH_Line>();
            _cachedColors = new System.Collections.Generic.List<Color>();
            _cachedDurations = new System.Collections.Generic.List<double>();
            for (int i = 0; i < doubleSupportTree.PathCount; i++)
            {
                GH_Path path = doubleSupportTree.Paths[i];
                var doubleSupportFrames = doubleSupportTree.get_Branch(path).Cast<GH_Integer>().ToList();
                // For example, 6 frames at 30 fps give 0.2 s; an empty branch gives 0 and is
                // colored red.
                double duration = (double)doubleSupportFrames.Count / frameRate;
                Color strideColor;
                if (duration < 0.1)
                    strideColor = Color.Red;
                else if (duration > 0.3)
                    strideColor = Color.Blue;
                else
                {
                    // t runs from 0 at 0.1 s to 1 at 0.3 s; 0.2 s gives 0.5.
                    double t = (duration - 0.1) / (0.3 - 0.1);
                    int r = (int)(255 * (1 - t));
                    int g = (int)(255 * t);
                    // r goes to the red channel and g to the blue one, so the color moves from
                    // (255,80,0) at 0.1 s to (0,80,255) at 0.3 s; 0.2 s gives (127,80,127).
                    strideColor = Color.FromArgb(r, 80, g);
                }
                _cachedColors.Add(strideColor);
                // 每个颜色都有自己的线分支（即使没有线），绘制时按位置配对
                _cachedVisualLines.EnsurePath(path);
                // One duration is added per input branch, empty branches included, in branch
                // order.
                _cachedDurations.Add(duration);
                foreach (GH_Integer doubleSupportFrame in doubleSupportFrames)
                {
                    // The frame number becomes the path {n}; frames that have no PoseLines branch
                    // add nothing.
                    var indexPath = new GH_Path(doubleSupportFrame.Value);
                    if (extractedPoseTree.PathExists(indexPath))
                    {
                        // A frame listed twice in one phase adds its lines twice.
                        foreach (GH_Line ghLine in extractedPoseTree.get_Branch(indexPath).OfType<GH_Line>().ToList())
                        {
                            _cachedVisualLines.Append(ghLine, path);
                        }
                    }
                }
            }
            DA.SetDataTree(0, _cachedVisualLines);
            DA.SetDataList(1, _cachedDurations);
        }

        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            for (int i = 0; i < _cachedVisualLines.PathCount; i++)
            {
                GH_Path path = _cachedVisualLines.Paths[i];
                var items = _cachedVisualLines.get_Branch(path).Cast<GH_Line>().ToList();
                // Pairs branches and colors by position; red is used if there are fewer colors
                // than branches.
                Color col = _cachedColors.Count > i ? _cachedColors[i] : Color.Red;
                foreach (GH_Line gl in items)
                {
                    // Each line is drawn 2 pixels wide in its phase color.
                    args.Display.DrawLine(gl.Value, col, 2);
                }
            }
        }
        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {

        }

        public override bool IsPreviewCapable => true;

        protected override Bitmap Icon => Resources.DS;

        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        public override Guid ComponentGuid => new Guid("0AAE2DAB-E349-429A-A12F-41DC219165F0");
    }
}
