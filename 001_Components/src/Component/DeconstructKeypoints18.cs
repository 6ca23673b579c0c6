/*
 * Splits a flat list of body keypoints into eighteen named point outputs and previews the incoming
 * points. SolveInstance pairs the list by position with a fixed array of names, then writes each
 * point to the output of that name, so the Nth point lands on the Nth name. DrawViewportWires
 * draws the raw input points rather than the outputs, and ClippingBox keeps the base behaviour.
 * The name array and the output registrations have to list the same strings, but only the array's
 * order decides which point feeds which output.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Components.Component
{
    public class DeconstructKeypoints18 : GH_Component
    {
        /// <summary>
        /// The base arguments are name, nickname, description, tab and panel; this component goes
        /// under the BodyAnalytics tab in the L2-MacroBody panel.
        /// </summary>
        public DeconstructKeypoints18()
          : base("DeconstructKeypoints18",
                 "DeconstructKeypoints18",
                 "将 Keypoints 分解为34个点",
                 "BodyAnalytics",
                 "L2-MacroBody")
        {
        }

        public override Guid ComponentGuid
        {
            // Saved definitions locate the component by this GUID, so it must not change.
            get { return new Guid("B6CD703C-1EA0-4602-B429-65C24E986C88"); }
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // List access hands the whole point list to a single SolveInstance call, which is what
            // lets list positions map onto named outputs.
            pManager.AddPointParameter("Keypoints", "Keypoints", "身体/人物的关键点", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // SolveInstance looks these outputs up by name against keypointNames, from Nose at
            // index 0 to LeftEar at index 17.
            pManager.AddPointParameter("Nose", "Nose", "Nose", GH_ParamAccess.item);
            pManager.AddPointParameter("Neck", "Neck", "Neck", GH_ParamAccess.item);
            pManager.AddPointParameter("RightShoulder", "RightShoulder", "RightShoulder", GH_ParamAccess.item);
            pManager.AddPointParameter("RightElbow", "RightElbow", "RightElbow", GH_ParamAccess.item);
            pManager.AddPointParameter("RightWrist", "RightWrist", "RightWrist", GH_ParamAccess.item);
            pManager.AddPointParameter("LeftShoulder", "LeftShoulder", "LeftShoulder", GH_ParamAccess.item);
            pManager.AddPointParameter("LeftElbow", "LeftElbow", "LeftElbow", GH_ParamAccess.item);
            pManager.AddPointParameter("LeftWrist", "LeftWrist", "LeftWrist", GH_ParamAccess.item);
            pManager.AddPointParameter("RightHip", "RightHip", "RightHip", GH_ParamAccess.item);
            pManager.AddPointParameter("RightKnee", "RightKnee", "RightKnee", GH_ParamAccess.item);
            pManager.AddPointParameter("RightAnkle", "RightAnkle", "RightAnkle", GH_ParamAccess.item);
            pManager.AddPointParameter("LeftHip", "LeftHip", "LeftHip", GH_ParamAccess.item);
            pManager.AddPointParameter("LeftKnee", "LeftKnee", "LeftKnee", GH_ParamAccess.item);
            pManager.AddPointParameter("LeftAnkle", "LeftAnkle", "LeftAnkle", GH_ParamAccess.item);
            pManager.AddPointParameter("RightEye", "RightEye", "RightEye", GH_ParamAccess.item);
            pManager.AddPointParameter("LeftEye", "LeftEye", "LeftEye", GH_ParamAccess.item);
            pManager.AddPointParameter("RightEar", "RightEar", "RightEar", GH_ParamAccess.item);
            pManager.AddPointParameter("LeftEar", "LeftEar", "LeftEar", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {

            List<Point3d> keypoints = new List<Point3d>();
            // Returns false when the input is empty or unconnected, and then no output is set.
            if (!DA.GetDataList(0, keypoints))
                return;


            // 假设 keypoints 已经是包含18个 Point3d 的列表
            string[] keypointNames = {
                "Nose", "Neck", "RightShoulder", "RightElbow", "RightWrist",
                "LeftShoulder", "LeftElbow", "LeftWrist", "RightHip", "RightKnee",
                "RightAnkle", "LeftHip", "LeftKnee", "LeftAnkle", "RightEye",
                "LeftEye", "RightEar", "LeftEar"
            };



            // 输出每个关键点
            for (int i = 0; i < keypoints.Count && i < keypointNames.Length; i++)
            {
                // Example: with eight input points, i runs from 0 to 7 and fills Nose through
                // LeftWrist. In a longer list, index 14 goes to RightEye.
                Point3d keypoint = keypoints[i];
                // Output names must match keypointNames exactly, since outputs are looked up by
                // name. Points past the 18th are ignored; with fewer, the later outputs stay
                // empty.
                DA.SetData(keypointNames[i], keypoint);
            }
        }


        /// <summary>
        /// Turns on viewport preview so that DrawViewportWires is called for this component.
        /// </summary>
        public override bool IsPreviewCapable => true;

        /// <summary>
        /// 设置组件整体预览裁剪界的辅助方法
        /// </summary>
        public override BoundingBox ClippingBox
        {
            get
            {
                // Returns the base box unchanged, so the input points drawn in DrawViewportWires
                // do not enlarge it.
                return base.ClippingBox;
            }
        }

        /// <summary>
        /// 重载以自定义视图中绘制的点
        /// </summary>
        /// <param name="args"></param>
        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            // Skips drawing when the input holds no data at all.
            if (Params.Input[0].VolatileData.IsEmpty)
                return;

            // AllData(true) walks every branch of the input tree and leaves out null items, so it
            // draws all incoming points, not only those of one iteration.
            foreach (var inputGoo in Params.Input[0].VolatileData.AllData(true))
            {
                if (inputGoo is GH_Point point)
                {
                    // Each point is drawn as a simple 2-pixel dark gray mark; items that are not
                    // GH_Point are passed over.
                    args.Display.DrawPoint(point.Value, Rhino.Display.PointStyle.Simple, 2, Color.DarkGray);
                }
            }
        }

        /// <summary>
        /// Places the component in the secondary group of its panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        protected override System.Drawing.Bitmap Icon
        {
            get { return Components.Properties.Resources.dekp18; }
        }

    }
}
