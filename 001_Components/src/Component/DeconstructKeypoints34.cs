/*
 * Splits a flat list of body keypoints into thirty-four named point outputs and previews the
 * incoming points in the viewport. SolveInstance pairs the list by index with a fixed name array
 * and writes each point to the output whose name equals that entry, from PELVIS at index 0 to
 * RIGHT_HEEL at index 33. Outputs are matched by name, so the array and RegisterOutputParams must
 * hold the same strings. The array's order alone decides which point feeds which output.
 * DrawViewportWires draws the raw input rather than the outputs, and ClippingBox keeps the base
 * behaviour.
 */
using Components.GHData;
using Components.GHParam;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Components.Component
{
    public class DeconstructKeypoints34 : GH_Component
    {
        /// <summary>
        /// The base arguments are name, nickname, description, tab and panel; the component shares
        /// the L2-MacroBody panel with the other keypoint splitters.
        /// </summary>
        public DeconstructKeypoints34()
          : base("DeconstructKeypoints34",
                 "DeconstructKeypoints34",
                 "将 Keypoints 分解为34个点",
                 "BodyAnalytics",
                 "L2-MacroBody")
        {
        }

        public override Guid ComponentGuid
        {
            // This GUID identifies the component in saved definitions and must stay the same.
            get { return new Guid("45FD5F08-7210-4125-ACEB-A4F0D8212482"); }
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // List access delivers the whole point list to one SolveInstance call, so positions in
            // the list can be mapped to joints.
            pManager.AddPointParameter("Keypoints", "Keypoints", "身体/人物的关键点", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Each name registered here must equal an entry of keypointNames in SolveInstance; the
            // order here only sets how the outputs are arranged on the component.
            pManager.AddPointParameter("PELVIS", "PELVIS", "骨盆", GH_ParamAccess.item);
            pManager.AddPointParameter("NAVAL_SPINE", "NAVAL_SPINE", "腹部脊椎", GH_ParamAccess.item);
            pManager.AddPointParameter("CHEST_SPINE", "CHEST_SPINE", "胸部脊椎", GH_ParamAccess.item);
            pManager.AddPointParameter("NECK", "NECK", "颈部", GH_ParamAccess.item);

            pManager.AddPointParameter("LEFT_CLAVICLE", "LEFT_CLAVICLE", "左锁骨", GH_ParamAccess.item);
            pManager.AddPointParameter("LEFT_SHOULDER", "LEFT_SHOULDER", "左肩", GH_ParamAccess.item);
            pManager.AddPointParameter("LEFT_ELBOW", "LEFT_ELBOW", "左肘", GH_ParamAccess.item);
            pManager.AddPointParameter("LEFT_WRIST", "LEFT_WRIST", "左腕", GH_ParamAccess.item);
            pManager.AddPointParameter("LEFT_HAND", "LEFT_HAND", "左手", GH_ParamAccess.item);
            pManager.AddPointParameter("LEFT_HANDTIP", "LEFT_HANDTIP", "左手指尖", GH_ParamAccess.item);
            pManager.AddPointParameter("LEFT_THUMB", "LEFT_THUMB", "左拇指", GH_ParamAccess.item);

            pManager.AddPointParameter("RIGHT_CLAVICLE", "RIGHT_CLAVICLE", "右锁骨", GH_ParamAccess.item);
            pManager.AddPointParameter("RIGHT_SHOULDER", "RIGHT_SHOULDER", "右肩", GH_ParamAccess.item);
            pManager.AddPointParameter("RIGHT_ELBOW", "RIGHT_ELBOW", "右肘", GH_ParamAccess.item);
            pManager.AddPointParameter("RIGHT_WRIST", "RIGHT_WRIST", "右腕", GH_ParamAccess.item);
            pManager.AddPointParameter("RIGHT_HAND", "RIGHT_HAND", "右手", GH_ParamAccess.item);
            pManager.AddPointParameter("RIGHT_HANDTIP", "RIGHT_HANDTIP", "右手指尖", GH_ParamAccess.item);
            pManager.AddPointParameter("RIGHT_THUMB", "RIGHT_THUMB", "右拇指", GH_ParamAccess.item);

            pManager.AddPointParameter("LEFT_HIP", "LEFT_HIP", "左髋", GH_ParamAccess.item);
            pManager.AddPointParameter("LEFT_KNEE", "LEFT_KNEE", "左膝", GH_ParamAccess.item);
            pManager.AddPointParameter("LEFT_ANKLE", "LEFT_ANKLE", "左踝", GH_ParamAccess.item);
            pManager.AddPointParameter("LEFT_FOOT", "LEFT_FOOT", "左脚", GH_ParamAccess.item);

            pManager.AddPointParameter("RIGHT_HIP", "RIGHT_HIP", "右髋", GH_ParamAccess.item);
            pManager.AddPointParameter("RIGHT_KNEE", "RIGHT_KNEE", "右膝", GH_ParamAccess.item);
            pManager.AddPointParameter("RIGHT_ANKLE", "RIGHT_ANKLE", "右踝", GH_ParamAccess.item);
            pManager.AddPointParameter("RIGHT_FOOT", "RIGHT_FOOT", "右脚", GH_ParamAccess.item);

            // In keypointNames, HEAD is index 26 and NOSE is index 27. They come after both feet
            // and before the eyes, ears and heels.
            pManager.AddPointParameter("HEAD", "HEAD", "头部", GH_ParamAccess.item);
            pManager.AddPointParameter("NOSE", "NOSE", "鼻子", GH_ParamAccess.item);
            pManager.AddPointParameter("LEFT_EYE", "LEFT_EYE", "左眼", GH_ParamAccess.item);
            pManager.AddPointParameter("LEFT_EAR", "LEFT_EAR", "左耳", GH_ParamAccess.item);
            pManager.AddPointParameter("RIGHT_EYE", "RIGHT_EYE", "右眼", GH_ParamAccess.item);
            pManager.AddPointParameter("RIGHT_EAR", "RIGHT_EAR", "右耳", GH_ParamAccess.item);

            // The heels sit at indices 32 and 33, so they are filled only when the input list has
            // at least 34 points.
            pManager.AddPointParameter("LEFT_HEEL", "LEFT_HEEL", "左脚跟", GH_ParamAccess.item);
            pManager.AddPointParameter("RIGHT_HEEL", "RIGHT_HEEL", "右脚跟", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // 从输入获取 Keypoints 列表
            List<Point3d> keypoints = new List<Point3d>();
            // An empty or unconnected input returns false here, and every output is left empty.
            if (!DA.GetDataList(0, keypoints))
                return;

            // 定义 34 个关键点的名称
            string[] keypointNames = {
                "PELVIS", "NAVAL_SPINE", "CHEST_SPINE", "NECK", "LEFT_CLAVICLE",
                "LEFT_SHOULDER", "LEFT_ELBOW", "LEFT_WRIST", "LEFT_HAND", "LEFT_HANDTIP",
                "LEFT_THUMB", "RIGHT_CLAVICLE", "RIGHT_SHOULDER", "RIGHT_ELBOW", "RIGHT_WRIST",
                "RIGHT_HAND", "RIGHT_HANDTIP", "RIGHT_THUMB", "LEFT_HIP", "LEFT_KNEE",
                "LEFT_ANKLE", "LEFT_FOOT", "RIGHT_HIP", "RIGHT_KNEE", "RIGHT_ANKLE",
                "RIGHT_FOOT", "HEAD", "NOSE", "LEFT_EYE", "LEFT_EAR", 
                "RIGHT_EYE", "RIGHT_EAR", "LEFT_HEEL", "RIGHT_HEEL"
            };

            // 输出每个关键点
            for (int i = 0; i < keypoints.Count && i < keypointNames.Length; i++)
            {
                // Example: a 27-point list fills PELVIS through HEAD (indices 0 to 26) and leaves
                // NOSE and all outputs after it empty.
                Point3d keypoint = keypoints[i];
                // Points follow the order of keypointNames and past the 34th are ignored; with
                // fewer, the trailing outputs stay empty. Inserting a name into the array shifts
                // every later point to a different output.
                DA.SetData(keypointNames[i],keypoint );
            }
        }

        /// <summary>
        /// Enables preview so the overridden DrawViewportWires runs.
        /// </summary>
        public override bool IsPreviewCapable => true;

        /// <summary>
        /// 设置组件整体预览裁剪界的辅助方法
        /// </summary>
        public override BoundingBox ClippingBox
        {
            get
            {
                // Returns the base box unchanged; the points drawn in DrawViewportWires do not
                // widen it.
                return base.ClippingBox;
            }
        }

        /// <summary>
        /// 重载以自定义视图中绘制的点
        /// </summary>
        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            // Nothing is drawn when the input has no data.
            if (Params.Input[0].VolatileData.IsEmpty)
                return;

            // AllData(true) covers every branch of the input tree and skips null items, so all
            // incoming points are drawn together.
            foreach (var inputGoo in Params.Input[0].VolatileData.AllData(true))
            {
                if (inputGoo is GH_Point point)
                {
                    // Each point is drawn as a simple 2-pixel dark gray mark; non-point items are
                    // ignored.
                    args.Display.DrawPoint(point.Value, Rhino.Display.PointStyle.Simple, 2, Color.DarkGray);
                }
            }
        }

        /// <summary>
        /// Puts the component in the secondary group of its panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        protected override System.Drawing.Bitmap Icon
        {
            get { return Components.Properties.Resources.dekp34; }
        }
    }
}
