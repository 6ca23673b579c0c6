/*
 * Estimates the sideways width of each stride from three foot positions and previews the stride's
 * pose lines in a colour chosen from that width. SolveInstance first copies the pose-line tree
 * into a tree that holds only lines. Then, for each non-empty branch of stride frame indices, it
 * takes the orientation at the same position, turns it a quarter turn in the XY plane, and
 * projects two consecutive foot-to-foot steps onto that sideways direction. The mean of the two
 * absolute offsets is the width; it picks a colour, and the lines of every listed frame are
 * gathered under the stride's path. DrawViewportWires later pairs the n-th line branch with the
 * n-th cached colour.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Components.Component
{
    public class VisualizeStrideWidth : GH_Component
    {
        /// <summary>
        /// Widths below this are drawn pure blue and widths above MaxWidth pure red, with a linear
        /// blend between the two.
        /// </summary>
        private const double MinWidth = 0.03;
        private const double MaxWidth = 0.12;
        /// <summary>
        /// Written by SolveInstance and read by DrawViewportWires; it holds one branch per
        /// non-empty stride, kept in the same order as _cachedColors.
        /// </summary>
        private GH_Structure<GH_Line> _cachedVisualLines = new GH_Structure<GH_Line>();
        private List<System.Drawing.Color> _cachedColors = new List<System.Drawing.Color>();
        private List<double> _cachedWidths = new List<double>();

        public VisualizeStrideWidth()
            : base("StrideWidthVisualizer", "SWV",
                  "可视化步幅宽度（颜色映射在0.06-0.12米内变化，小于0.06米固定为蓝色，大于0.12米固定为红色）",
                  "BodyAnalytics", "Processing")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("StrideIndices", "SI", "步幅的帧索引", GH_ParamAccess.tree);
            pManager.AddGeometryParameter("PoseLines", "PL", "身体数据的线段模型", GH_ParamAccess.tree);
            pManager.AddPointParameter("StrideFootPoints", "SFP", "步幅的落脚点", GH_ParamAccess.tree);
            pManager.AddVectorParameter("StrideOrientations", "SO", "步幅的方向", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("StrideWidths", "SW", "每一步的步幅宽度", GH_ParamAccess.list);
            pManager.AddLineParameter("VisualLines", "VL", "可视化的线条", GH_ParamAccess.tree);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<GH_Integer> strideIndicesTree;
            GH_Structure<IGH_GeometricGoo> poseLinesTree;
            GH_Structure<GH_Point> strideFootPoints;
            List<Vector3d> strideOrientations = new List<Vector3d>();

            // Any missing input returns before the caches are reset, so the preview keeps the
            // previous solve's lines and colours.
            if (!DA.GetDataTree(0, out strideIndicesTree)) return;
            if (!DA.GetDataTree(1, out poseLinesTree)) return;
            if (!DA.GetDataTree(2, out strideFootPoints)) return;
            if (!DA.GetDataList(3, strideOrientations)) return;

            // 将 poseLinesTree 转换为 GH_Line 数据
            GH_Structure<GH_Line> poseLines = new GH_Structure<GH_Line>();

            for (int i = 0; i < poseLinesTree.PathCount; i++)
            {
                var path = poseLinesTree.Paths[i];
                var lines = poseLinesTree.get_Branch(path);

                foreach (var geo in lines)
                {
                    // One non-line item ends the solve with no outputs set, and the old caches
                    // survive because their reset comes after this loop.
                    if (geo is GH_Line gh_line)
                    {
                        poseLines.Append(gh_line, path);
                    }
                    else
                    {
                        // 如果类型不匹配，直接返回错误
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error,
                            $"PoseLines 输入第 {path} 分支中含有非 Line 类型的数据（实际为 {geo?.TypeName ?? "null"}）。请检查输入！");
                        return;
                    }
                }
            }

            // 重置缓存结构
            _cachedVisualLines = new GH_Structure<GH_Line>();
            _cachedColors = new List<System.Drawing.Color>();
            _cachedWidths = new List<double>();

            // 遍历 StrideIndices 的路径
            for (int i = 0; i < strideIndicesTree.PathCount; i++)
            {
                var path = strideIndicesTree.Paths[i];
                var indices = strideIndicesTree.get_Branch(path).Cast<GH_Integer>().ToList();

                // Empty branches add no width, colour or path, but the loop counter still
                // advances, so orientations and foot points stay indexed by branch position.
                if (indices.Count < 1)
                    continue;

                // 获取步幅方向
                var strideOrientation = strideOrientations[i];
                // Mapping (X, Y) to (-Y, X) turns the stride direction a quarter turn
                // counterclockwise in the XY plane, and dropping Z means only horizontal sideways
                // offset is measured.
                var perpendicularDirection = new Vector3d(-strideOrientation.Y, strideOrientation.X, 0);

                // 获取落脚点
                var startFootPoint = strideFootPoints.get_DataItem(new GH_Path(i), 0).Value;
                var endFootPoint = strideFootPoints.get_DataItem(new GH_Path(i), 1).Value;
                var nextStartFootPoint = strideFootPoints.get_DataItem(new GH_Path(i), 2).Value;

                // 计算宽度
                var startVec= endFootPoint - startFootPoint;
                var endVec = nextStartFootPoint - endFootPoint;
                // Vector times vector is a dot product, so each value is the step's sideways
                // offset scaled by the orientation's length; it is in metres only when the
                // orientation has unit length.
                var startWidth = startVec * perpendicularDirection;
                var endWidth = endVec * perpendicularDirection;
                // Absolute values make leftward and rightward steps count alike. For example,
                // orientation (1,0,0) gives the sideways direction (0,1,0), and steps (0.5,0.08,0)
                // and (0.5,-0.06,0) project to 0.08 and -0.06, giving a width of 0.07.
                var width = (Math.Abs(startWidth) + Math.Abs(endWidth)) / 2;
                _cachedWidths.Add(width);

                // 计算颜色
                System.Drawing.Color color;
                if (width < MinWidth)
                {
                    color = System.Drawing.Color.Blue;
                }
                else if (width > MaxWidth)
                {
                    color = System.Drawing.Color.Red;
                }
                else
                {
                    // For example, a width of 0.075 m gives (0.075 - 0.03) / 0.09 = 0.5, so red
                    // and blue are both 127 after truncation, with green fixed at 60.
                    double normalizedWidth = (width - MinWidth) / (MaxWidth - MinWidth);
                    int red = (int)(255 * normalizedWidth);
                    int blue = (int)(255 * (1 - normalizedWidth));
                    color = System.Drawing.Color.FromArgb(red, 60, blue);
                }
                _cachedColors.Add(color);
                // 每个颜色都有自己的线分支（即使没有线），绘制时按位置配对
                _cachedVisualLines.EnsurePath(path);

                // 匹配帧路径并提取线条
                foreach (var frameIndex in indices)
                {
                    // Each frame's lines are found under a one-element path equal to the frame
                    // number. Frames without such a branch add nothing, and the lines of all
                    // listed frames share the stride's branch.
                    var framePath = new GH_Path(frameIndex.Value);
                    if (poseLines.PathExists(framePath))
                    {
                        var lines = poseLines.get_Branch(framePath).OfType<GH_Line>().ToList();
                        foreach (var line in lines)
                        {
                            _cachedVisualLines.Append(line, path);
                        }
                    }
                }
            }

            // 设置输出
            DA.SetDataList(0, _cachedWidths);
            DA.SetDataTree(1, _cachedVisualLines);
        }

        /// <summary>
        /// 在视口中绘制缓存的线段。
        /// </summary>
        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            // Colours are paired with branches by position in the path list, which stays aligned
            // because SolveInstance adds one path and one colour per stride; a branch with no
            // colour at that position is drawn red.
            for (int i = 0; i < _cachedVisualLines.PathCount; i++)
            {
                var path = _cachedVisualLines.Paths[i];
                var lines = _cachedVisualLines.get_Branch(path).Cast<GH_Line>().ToList();

                // 根据缓存的颜色绘制
                var color = _cachedColors.Count > i ? _cachedColors[i] : System.Drawing.Color.Red;

                foreach (var line in lines)
                {
                    args.Display.DrawLine(line.Value, color, 2);
                }
            }
        }

        /// <summary>
        /// 绘制视口中的网格（Mesh）。
        /// </summary>
        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            // 当前组件没有网格绘制需求，因此此方法可以为空
        }

        /// <summary>
        /// 设置组件是否支持实时预览。
        /// </summary>
        public override bool IsPreviewCapable => true;

        /// <summary>
        /// 设置组件的图标。
        /// </summary>
        protected override Bitmap Icon => Properties.Resources.sw;

        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        /// <summary>
        /// Grasshopper identifies the component in saved definitions by this fixed value, so
        /// altering it detaches existing instances.
        /// </summary>
        public override Guid ComponentGuid => new Guid("830ECBA8-657A-4883-8153-06603224D920");
    }
}
