/*
 * Splits a flat list of body keypoints into thirty-eight point outputs by position. Unlike the
 * other keypoint splitters, SolveInstance writes point i straight to output index i. This makes
 * the order of the AddPointParameter calls in RegisterOutputParams the mapping itself: index 0 is
 * Pelvis, 10 is LeftClavicle, 30 is LeftHandThumb4 and 37 is RightHandPinky1. The component has no
 * preview drawing of its own and keeps the base clipping box.
 */
using Components.GHData;
using Components.GHParam;
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Components.Component
{
    public class DeconstructKeypoints38 : GH_Component
    {

        /// <summary>
        /// The base arguments are name, nickname, description, tab and panel; the component sits in
        /// the L2-MacroBody panel of the BodyAnalytics tab.
        /// </summary>
        public DeconstructKeypoints38()
          : base("DeconstructKeypoints38",
                 "DeconstructKeypoints38",
                 "将 Keypoints 分解为38个点",
                 "BodyAnalytics",
                 "L2-MacroBody")
        {
        }

        public override Guid ComponentGuid
        {
            // Saved definitions find the component by this GUID, so it has to remain constant.
            get { return new Guid("4FDEFEEE-633C-4E66-8002-A8DF85F99DF2"); }
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // List access passes the whole list to one SolveInstance call, so each point's
            // position in the list selects its output.
            pManager.AddPointParameter("Keypoints", "Keypoints", "身体/人物的38个关键点", GH_ParamAccess.list);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Registration order is the index order used by SolveInstance, so moving, adding or
            // removing any of these lines shifts every later point to a different output. Paired
            // joints alternate left then right, for example 12 LeftShoulder and 13 RightShoulder.
            pManager.AddPointParameter("Pelvis", "Pelvis", "Pelvis", GH_ParamAccess.item);
            pManager.AddPointParameter("Spine1", "Spine1", "Spine1", GH_ParamAccess.item);
            pManager.AddPointParameter("Spine2", "Spine2", "Spine2", GH_ParamAccess.item);
            pManager.AddPointParameter("Spine3", "Spine3", "Spine3", GH_ParamAccess.item);
            pManager.AddPointParameter("Neck", "Neck", "Neck", GH_ParamAccess.item);
            pManager.AddPointParameter("Nose", "Nose", "Nose", GH_ParamAccess.item);
            pManager.AddPointParameter("LeftEye", "LeftEye", "LeftEye", GH_ParamAccess.item);
            pManager.AddPointParameter("RightEye", "RightEye", "RightEye", GH_ParamAccess.item);
            pManager.AddPointParameter("LeftEar", "LeftEar", "LeftEar", GH_ParamAccess.item);
            pManager.AddPointParameter("RightEar", "RightEar", "RightEar", GH_ParamAccess.item);

            pManager.AddPointParameter("LeftClavicle", "LeftClavicle", "LeftClavicle", GH_ParamAccess.item);
            pManager.AddPointParameter("RightClavicle", "RightClavicle", "RightClavicle", GH_ParamAccess.item);
            pManager.AddPointParameter("LeftShoulder", "LeftShoulder", "LeftShoulder", GH_ParamAccess.item);
            pManager.AddPointParameter("RightShoulder", "RightShoulder", "RightShoulder", GH_ParamAccess.item);
            pManager.AddPointParameter("LeftElbow", "LeftElbow", "LeftElbow", GH_ParamAccess.item);
            pManager.AddPointParameter("RightElbow", "RightElbow", "RightElbow", GH_ParamAccess.item);
            pManager.AddPointParameter("LeftWrist", "LeftWrist", "LeftWrist", GH_ParamAccess.item);
            pManager.AddPointParameter("RightWrist", "RightWrist", "RightWrist", GH_ParamAccess.item);

            pManager.AddPointParameter("LeftHip", "LeftHip", "LeftHip", GH_ParamAccess.item);
            pManager.AddPointParameter("RightHip", "RightHip", "RightHip", GH_ParamAccess.item);
            pManager.AddPointParameter("LeftKnee", "LeftKnee", "LeftKnee", GH_ParamAccess.item);
            pManager.AddPointParameter("RightKnee", "RightKnee", "RightKnee", GH_ParamAccess.item);
            pManager.AddPointParameter("LeftAnkle", "LeftAnkle", "LeftAnkle", GH_ParamAccess.item);
            pManager.AddPointParameter("RightAnkle", "RightAnkle", "RightAnkle", GH_ParamAccess.item);
            pManager.AddPointParameter("LeftBigToe", "LeftBigToe", "LeftBigToe", GH_ParamAccess.item);
            pManager.AddPointParameter("RightBigToe", "RightBigToe", "RightBigToe", GH_ParamAccess.item);
            pManager.AddPointParameter("LeftSmallToe", "LeftSmallToe", "LeftSmallToe", GH_ParamAccess.item);
            pManager.AddPointParameter("RightSmallToe", "RightSmallToe", "RightSmallToe", GH_ParamAccess.item);
            pManager.AddPointParameter("LeftHeel", "LeftHeel", "LeftHeel", GH_ParamAccess.item);
            pManager.AddPointParameter("RightHeel", "RightHeel", "RightHeel", GH_ParamAccess.item);

            // Hand points occupy indices 30 to 37, so the list must hold all 38 points for them to
            // be filled.
            pManager.AddPointParameter("LeftHandThumb4", "LeftHandThumb4", "LeftHandThumb4", GH_ParamAccess.item);
            pManager.AddPointParameter("RightHandThumb4", "RightHandThumb4", "RightHandThumb4", GH_ParamAccess.item);
            pManager.AddPointParameter("LeftHandIndex1", "LeftHandIndex1", "LeftHandIndex1", GH_ParamAccess.item);
            pManager.AddPointParameter("RightHandIndex1", "RightHandIndex1", "RightHandIndex1", GH_ParamAccess.item);
            pManager.AddPointParameter("LeftHandMiddle4", "LeftHandMiddle4", "LeftHandMiddle4", GH_ParamAccess.item);
            pManager.AddPointParameter("RightHandMiddle4", "RightHandMiddle4", "RightHandMiddle4", GH_ParamAccess.item);
            pManager.AddPointParameter("LeftHandPinky1", "LeftHandPinky1", "LeftHandPinky1", GH_ParamAccess.item);
            pManager.AddPointParameter("RightHandPinky1", "RightHandPinky1", "RightHandPinky1", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // 从输入获取 Keypoints 列表
            List<Point3d> keypoints = new List<Point3d>();
            // An empty or unconnected input returns false and leaves all 38 outputs empty.
            if (!DA.GetDataList(0, keypoints))
                return;

            // 输出每个关键点到单独的输出端点
            int totalOutputs = 38; // 输出端点的总数
            // The loop bound has to equal the 38 outputs registered above so that every index i
            // names an existing output.
            for (int i = 0; i < totalOutputs; i++)
            {
                // Example: a 14-point list fills Pelvis through RightShoulder (indices 0 to 13)
                // and leaves the other 24 outputs empty. Points past index 37 are never read.
                if (i < keypoints.Count)
                {
                    DA.SetData(i, keypoints[i]);
                }
            }
        }

        /// <summary>
        /// Enables preview for the component.
        /// </summary>
        public override bool IsPreviewCapable => true;

        /// <summary>
        /// 设置组件整体预览裁剪界的辅助方法
        /// </summary>
        public override BoundingBox ClippingBox
        {
            get
            {
                // The clipping box is the base one, with nothing added.
                return base.ClippingBox;
            }
        }

        /// <summary>
        /// Places the component in the secondary group of its panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        protected override System.Drawing.Bitmap Icon
        {
            get { return Components.Properties.Resources.dekp38; }
        }
    }
}
