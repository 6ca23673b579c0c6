/*
 * Computes a walking speed for each stride and previews that stride's pose lines in a colour
 * chosen from the speed. SolveInstance first copies the pose-line tree into a tree that holds only
 * lines. Then, for each non-empty branch of stride frame indices, it divides the stride length at
 * the same position by the stride's duration in seconds, picks a colour, and gathers the lines of
 * every listed frame under the stride's path. Speeds, colours and gathered lines are stored in
 * fields that DrawViewportWires reads later, pairing the n-th line branch with the n-th colour, so
 * both must be filled in the same order.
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
    public class VisualizeStrideVelocity : GH_Component
    {
        /// <summary>
        /// Speeds below this are drawn pure blue and speeds above MaxSpeed pure red; speeds between
        /// the two get a linear blend.
        /// </summary>
        private const double MinSpeed = 0.6;
        private const double MaxSpeed = 1.7;
        /// <summary>
        /// Filled by SolveInstance and read by DrawViewportWires; it holds one branch per non-empty
        /// stride, in the same order as _cachedColors.
        /// </summary>
        private GH_Structure<GH_Line> _cachedVisualLines = new GH_Structure<GH_Line>();
        private List<System.Drawing.Color> _cachedColors = new List<System.Drawing.Color>();
        private List<double> _cachedSpeeds = new List<double>();
        public VisualizeStrideVelocity()
            : base("StrideVelocityVisualizer", "SVV",
                  "可视化步幅速度（颜色映射在0.6-1.7米/秒内变化，小于0.6米/秒固定为蓝色，大于1.7米/秒固定为红色）",
                  "BodyAnalytics", "Processing")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("StrideIndices", "SI", "步幅的帧索引", GH_ParamAccess.tree);
            pManager.AddGeometryParameter("PoseLines", "PL", "身体数据的线段模型", GH_ParamAccess.tree);
            pManager.AddNumberParameter("StrideLengths", "SL", "每一步的步幅长度", GH_ParamAccess.list);
            pManager.AddIntegerParameter("FrameRate", "FPS", "帧率", GH_ParamAccess.item, 30);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddNumberParameter("StrideVelocities", "SV", "每一步的步幅速度", GH_ParamAccess.list);
            pManager.AddLineParameter("VisualLines", "VL", "可视化的线条", GH_ParamAccess.tree);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<GH_Integer> strideIndicesTree;
            GH_Structure<IGH_GeometricGoo> poseLinesTree;
            List<double> strideLengths = new List<double>();
            int frameRate = 60;

            // Any missing input returns before the caches are rebuilt, so the preview keeps
            // whatever the previous solve stored.
            if (!DA.GetDataTree(0, out strideIndicesTree)) return;
            if (!DA.GetDataTree(1, out poseLinesTree)) return;
            if (!DA.GetDataList(2, strideLengths)) return;
            if (!DA.GetData(3, ref frameRate)) return;

            // 将 poseLinesTree 转换为 GH_Line 数据
            GH_Structure<GH_Line> poseLines = new GH_Structure<GH_Line>();

            for (int i = 0; i < poseLinesTree.PathCount; i++)
            {
                var path = poseLinesTree.Paths[i];
                var lines = poseLinesTree.get_Branch(path);

                foreach (var geo in lines)
                {
                    // A single non-line item ends the whole solve with no outputs set, and the
                    // previous caches stay in place because the reset below has not yet run.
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
            _cachedSpeeds = new List<double>();

            // 遍历 StrideIndices 的路径
            for (int i = 0; i < strideIndicesTree.PathCount; i++)
            {
                var path = strideIndicesTree.Paths[i];
                var indices = strideIndicesTree.get_Branch(path).Cast<GH_Integer>().ToList();

                // An empty branch adds nothing to any cache, so the outputs can be shorter than
                // the branch count. The loop counter still counts every branch, which ties the
                // stride-length lookup to branch position.
                if (indices.Count < 1)
                {
                    continue;
                }

                // 计算速度
                double strideLength = strideLengths[i];
                // Duration is the frame count of the stride divided by the frame rate; e.g. a 0.75
                // m stride over 30 frames at 30 fps lasts 1.0 s, giving 0.75 m/s.
                double timeSpan = (double)(indices.Count) / frameRate;
                double speed = strideLength / timeSpan;
                _cachedSpeeds.Add(speed);

                // 计算颜色
                System.Drawing.Color color;
                if (speed < MinSpeed)
                {
                    color = System.Drawing.Color.Blue;
                }
                else if (speed > MaxSpeed)
                {
                    color = System.Drawing.Color.Red;
                }
                else
                {
                    // Green is fixed at 60 while red rises and blue falls. For example, 0.75 m/s
                    // gives (0.75 - 0.6) / 1.1 ≈ 0.136, so red is 34 and blue is 220 after
                    // truncation. The range checks above keep both channels within 0 to 255.
                    double normalizedSpeed = (speed - MinSpeed) / (MaxSpeed - MinSpeed);
                    int red = (int)(255 * normalizedSpeed);
                    int blue = (int)(255 * (1 - normalizedSpeed));
                    color = System.Drawing.Color.FromArgb(red, 60, blue);
                }
                _cachedColors.Add(color);
                // 每个颜色都有自己的线分支（即使没有线），绘制时按位置配对
                _cachedVisualLines.EnsurePath(path);

                // 匹配帧路径并提取线条
                foreach (var frameIndex in indices)
                {
                    // Pose lines are looked up by a one-element path equal to the frame number. A
                    // frame with no such branch adds no lines, and the lines of every listed frame
                    // end up in the stride's single branch.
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
            DA.SetDataList(0, _cachedSpeeds);
            DA.SetDataTree(1, _cachedVisualLines);
        }

        /// <summary>
        /// 在视口中绘制缓存的线段。
        /// </summary>
        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            // Colours are matched by position in the path list, not by path value; a branch with
            // no colour at that position is drawn red.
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
        protected override Bitmap Icon => Properties.Resources.sv;

        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        /// <summary>
        /// Grasshopper uses this fixed identifier to recognise the component in saved definitions,
        /// so changing it detaches existing instances.
        /// </summary>
        public override Guid ComponentGuid => new Guid("AD59ED99-6420-42DF-B797-AB407EE14E6D");
    }
}
