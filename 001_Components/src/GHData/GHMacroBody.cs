/*
 * Wraps a RhinoMacroBody as Grasshopper data and previews it with the same skeleton drawing used
 * for the plain body. The wire pass draws segments along each index chain in _connections and then
 * a dot per keypoint, and nothing is drawn in the shaded pass. ClippingBox spans all keypoints.
 * Duplicate and ToString rely on the wrapped value's own Duplicate and Id.
 */
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using RhinoData;

namespace Components.GHData
{
    public class GHMacroBody : GH_Goo<RhinoMacroBody>, IGH_PreviewData
    {
        public GHMacroBody()
        {
        }

        public GHMacroBody(RhinoMacroBody internal_data) : base(internal_data) { }
        public GHMacroBody(GH_Goo<RhinoMacroBody> other) : base(other) { }

        /// <summary>
        /// Returning true means ParamMacroBody never filters out a non-null item when it unions
        /// clipping boxes.
        /// </summary>
        public override bool IsValid => true;
        public override string TypeName => "二级尺度：宏观的人体数据";
        public override string TypeDescription => "来自Zed的其中一个人体数据的二级尺度";
        public override IGH_Goo Duplicate()
        {
            return new GHMacroBody(Value.Duplicate());
        }

        public override string ToString()
        {
            return $"Body {Value.Id}";
        }

        /// <summary>
        /// Keypoints must hold at least 34 points because _connections reaches index 33. Fewer
        /// points make the indexer throw.
        /// </summary>
        public void DrawViewportWires(GH_PreviewWireArgs args)
        {
            // 获取关键点坐标
            var keypoints = Value.Keypoints;

            // 构建线段集合
            var lines = new List<Line>();

            // 遍历所有连接
            foreach (var connection in _connections)
            {
                // 按照序列创建线段
                for (int i = 0; i < connection.Length - 1; i++)
                {
                    // Chains are walked in pairs: {24,33} adds one segment and {0,18,19,20,21}
                    // adds four, so the ten chains give at most 33 lines. The chains meet at
                    // shared joints such as 0, 20 and 27.
                    Point3d start = keypoints[connection[i]];
                    Point3d end = keypoints[connection[i + 1]];

                    // 检查点是否有效
                    if (start.IsValid && end.IsValid)
                    {
                        // An invalid start or end point skips only that one segment.
                        lines.Add(new Line(start, end));
                    }
                }
            }
            
            // All lines go out in one DrawLines call, using the preview colour and thickness from
            // args.
            args.Pipeline.DrawLines(lines, args.Color, args.Thickness);
            // 绘制关键点
            foreach (var point in Value.Keypoints)
            {
                
                args.Pipeline.DrawPoint(point, Rhino.Display.PointStyle.Simple, 2, args.Color);
            }
        }


        public void DrawViewportMeshes(GH_PreviewMeshArgs args)
        {
            // 人体数据没有网格数据，所以这个方法为空
        }

        public BoundingBox ClippingBox
        {
            get
            {
                BoundingBox clippingBox = new BoundingBox();
                // Every keypoint extends the box, so it matches the points the wire pass draws.
                foreach (var keypoint in Value.Keypoints)
                {
                    clippingBox.Union(keypoint);
                }
                return clippingBox;
            }
        }
        
        // 骨架连接关系定义（基于ZED Body Tracking结构）
        
        private static readonly int[][] _connections = {
            new [] { 0, 1, 2, 4, 5, 6, 7, 8, 9 }, // 左手
            new [] { 2, 11, 12, 13, 14, 15, 16}, // 左腿
            new [] { 7,10}, // 左手指
            new [] { 14, 17 }, // 左脚
        
            new [] { 0, 18, 19, 20, 21}, // 右手
            new [] { 20, 32}, // 右手指
        
            new [] { 0, 22, 23, 24, 25}, // 右腿
            new [] { 24, 33}, // 右脚
        
            new [] { 2, 3, 26, 27}, // 躯干
            new[] { 29, 28,27, 30, 31}, // 头部
            
        };
    }
}
