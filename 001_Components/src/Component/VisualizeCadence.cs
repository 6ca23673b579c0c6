/*
 * Colors the pose lines of each stride by its cadence, and outputs the cadences. SolveInstance
 * copies PoseLines into a line-only tree and stops with an error on any other item. For each
 * non-empty StrideIndices branch it then derives a cadence from the frame count and frame rate,
 * picks a color, and gathers the lines of every listed frame into an output branch under the
 * stride's path. Lines and colors are added together per stride and kept in fields, so
 * DrawViewportWires can pair the i-th branch with the i-th color.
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
using Data;

namespace Components.Component
{
    public class VisualizeCadence : GH_Component
    {
        /// <summary>
        /// Bounds of the color ramp; MinCadence also serves as the factor 60 in the cadence
        /// formula.
        /// </summary>
        private const double MinCadence = 60.0;
        private const double MaxCadence = 130.0;

        private GH_Structure<GH_Line> _cachedVisualLines = new GH_Structure<GH_Line>();
        private System.Collections.Generic.List<Color> _cachedColors = new System.Collections.Generic.List<Color>();
        private System.Collections.Generic.List<double> _cachedCadences = new System.Collections.Generic.List<double>();

        public VisualizeCadence()
          : base("CadenceVisualizer", "CV",
              "可视化步频（颜色映射在60-130步/分钟内变化，小于60步/分钟固定为蓝色，大于130步/分钟固定为红色）",
              "BodyAnalytics", "Processing")
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Each branch lists the frame numbers of one stride; their count sets the stride time.
            pManager.AddIntegerParameter("StrideIndices", "SI", "步幅的帧索引", GH_ParamAccess.tree);
            // A frame's lines must sit under a single-index path equal to the frame number, e.g.
            // {12}.
            pManager.AddGeometryParameter("PoseLines", "PL", "身体数据的线段模型", GH_ParamAccess.tree);
            pManager.AddIntegerParameter("FrameRate", "FPS", "帧率", GH_ParamAccess.item, 30);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("Cadences", "C", "每一步的步频", GH_ParamAccess.list);
            pManager.AddLineParameter("VisualLines", "VL", "可视化的线条", GH_ParamAccess.tree);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<GH_Integer> strideTree;
            GH_Structure<IGH_GeometricGoo> poseTree;
            int frameRate = 60;

            if (!DA.GetDataTree(0, out strideTree)) return;
            if (!DA.GetDataTree(1, out poseTree)) return;
            // A missing input ends the solve before the caches are reset, so the previous preview
            // stays.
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
                        // Any non-line item aborts before the caches are replaced, and the outputs
                        // stay unset.
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                            $"PoseLines 输入第 {path} 分支中含有非 Line 类型的数据（实际为 {goo?.TypeName ?? "null"}）。请检查输入！");
                        return;
                    }
                }
            }

            _cachedVisualLines = new GH_Structure<GH_Line>();
            _cachedColors = new System.Collections.Generic.List<Color>();
            _cachedCadences = new System.Collections.Generic.List<double>();
            for (int i = 0; i < strideTree.PathCount; i++)
            {
                GH_Path path = strideTree.Paths[i];
                var strideIndices = strideTree.get_Branch(path).Cast<GH_Integer>().ToList();
                // Empty branches get no cadence, no color and no output branch, so all three stay
                // the same length and in step.
                if(strideIndices.Count>=1)
                {
                    double strideTime = (double)strideIndices.Count / frameRate;
                    // Two steps per stride, divided by the stride time, times 60: 30 frames at 30
                    // fps give 1 s, and 2 / 1 * 60 = 120. A frame rate of 0 makes the time
                    // infinite and the cadence 0, which is colored blue.
                    double cadence = 2 / strideTime * MinCadence;
                    _cachedCadences.Add(cadence);
                    Color strideColor;
                    if (cadence < MinCadence)
                        strideColor = Color.Blue;
                    else if (cadence > MaxCadence)
                        strideColor = Color.Red;
                    else
                    {
                        // A cadence of 120 gives t = 60 / 70 ≈ 0.857.
                        double t = (cadence - MinCadence) / (MaxCadence - MinCadence);
                        int r = (int)(255 * t);
                        int g = (int)(255 * (1 - t));
                        // r feeds red and g feeds blue: t = 0.857 gives (218,60,36), near red,
                        // while a cadence of 60 gives (0,60,255).
                        strideColor = Color.FromArgb(r, 60, g);
                    }
                    _cachedColors.Add(strideColor);
                    // 每个颜色都有自己的线分支（即使没有线），绘制时按位置配对
                    _cachedVisualLines.EnsurePath(path);
                    foreach (var strideIndex in strideIndices)
                    {
                        // The frame number becomes the path {n}; frames missing from PoseLines add
                        // nothing.
                        var indexPath = new GH_Path(strideIndex.Value);
                        if (extractedPoseTree.PathExists(indexPath))
                        {
                            foreach (GH_Line ghLine in extractedPoseTree.get_Branch(indexPath).OfType<GH_Line>().ToList())
                            {
                                // A repeated frame number adds its lines again.
                                _cachedVisualLines.Append(ghLine, path);
                            }
                        }
                    }
                }
            }
            DA.SetDataList(0, _cachedCadences);
            DA.SetDataTree(1, _cachedVisualLines);
        }

        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            for (int i = 0; i < _cachedVisualLines.PathCount; i++)
            {
                GH_Path path = _cachedVisualLines.Paths[i];
                var items = _cachedVisualLines.get_Branch(path).Cast<GH_Line>().ToList();
                // Falls back to red when there are fewer colors than branches.
                Color col = _cachedColors.Count > i ? _cachedColors[i] : Color.Red;
                foreach (GH_Line gl in items)
                {
                    args.Display.DrawLine(gl.Value, col, 2);
                }
            }
        }

        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {

        }

        public override bool IsPreviewCapable => true;

        protected override Bitmap Icon => Resources.cadence;

        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        public override Guid ComponentGuid => new Guid("D135660D-D178-4268-821E-E9BD24F699F8");
    }
}
