/*
 * Takes one GHBody and exposes the fields of its RhinoBody on sixteen separate outputs.
 * SolveInstance reads the body, returns without output if the read fails, then writes each field
 * to the output registered under the same name, using list outputs for the collection fields.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using Components.GHParam;
using Components.GHData;
using Components.Properties;

namespace Components.Component
{
    public class DeconstructBody : GH_Component
    {
      
        /// <summary>
        /// Registered on the BodyAnalytics tab under the Data panel.
        /// </summary>
        public DeconstructBody()
            : base("Deconstruct Body", "Deconstruct", "将 RhinoBody 分解为其组成部分", "BodyAnalytics", "Data")
        {
        }

        public override Guid ComponentGuid => new Guid("E9D221B0-763D-935F-64AC-C7A6B4D0AD8E");

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // The ParamBody input carries GHBody items, which is the type SolveInstance reads from
            // it.
            pManager.AddParameter(new ParamBody(), "Body", "Body", "身体/人物对象", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("Id", "Id", "身体/人物的识别编号", GH_ParamAccess.item);
            pManager.AddTextParameter("UniqueObjectId", "UniqueObjectId", "用于帮助识别和跟踪AI检测的唯一ID", GH_ParamAccess.item);
            // ActionState is exposed as an integer. SolveInstance casts the stored value with
            // (int), so downstream components receive its numeric code.
            pManager.AddIntegerParameter("ActionState", "ActionState", "身体/人物的动作状态", GH_ParamAccess.item);
            pManager.AddPointParameter("Position", "Position", "身体/人物的3D质心", GH_ParamAccess.item);
            pManager.AddVectorParameter("Velocity", "Velocity", "身体/人物的3D速度", GH_ParamAccess.item);
            // The covariance arrives as a flat list of numbers, in whatever order RhinoBody stores
            // it.
            pManager.AddNumberParameter("PositionCovariance", "PositionCovariance", "3D位置的协方差矩阵", GH_ParamAccess.list);
            pManager.AddNumberParameter("Confidence", "Confidence", "身体/人物的检测置信度值", GH_ParamAccess.item);
            pManager.AddPointParameter("HeadPosition", "HeadPosition", "身体/人物头部的3D质心", GH_ParamAccess.item);
            pManager.AddVectorParameter("Dimensions", "Dimensions", "身体/人物的3D尺寸：宽度、高度、长度", GH_ParamAccess.item);
            // Both bounding boxes are emitted as point lists exactly as stored, and no point count
            // is enforced here.
            pManager.AddPointParameter("BoundingBox", "BoundingBox", "身体/人物的3D边界框，表示为八个3D点", GH_ParamAccess.list);
            pManager.AddPointParameter("HeadBoundingBox", "HeadBoundingBox", "身体/人物头部的3D边界框，表示为八个3D点", GH_ParamAccess.list);
            pManager.AddPointParameter("Keypoints", "Keypoints", "表示人体在3D中的一组有用点", GH_ParamAccess.list);
            pManager.AddNumberParameter("KeypointConfidence", "KeypointConfidence", "每个关键点的检测置信度数组", GH_ParamAccess.list);
            pManager.AddPointParameter("LocalPositionPerJoint", "LocalPositionPerJoint", "每个关键点的局部位置（相对于其父节点在其父坐标系中的位置）", GH_ParamAccess.list);
            // LocalOrientationPerJoint and GlobalRootOrientation use generic outputs, so whatever
            // value type RhinoBody holds for them is passed on.
            pManager.AddGenericParameter("LocalOrientationPerJoint", "LocalOrientationPerJoint", "每个关键点的局部方向", GH_ParamAccess.list);
            pManager.AddGenericParameter("GlobalRootOrientation", "GlobalRootOrientation", "骨架的全局根方向", GH_ParamAccess.item);
        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GHBody ghBody = null;
            // A failed read leaves ghBody null. Returning here keeps the Value access below from
            // running on it.
            if (!DA.GetData("Body", ref ghBody)) return;
            RhinoData.RhinoBody rhinoBody = ghBody.Value;

            // Outputs are set by name, so each string must match a name registered in
            // RegisterOutputParams exactly.
            DA.SetData("Id", rhinoBody.Id);                  // Set Id
            DA.SetData("UniqueObjectId", rhinoBody.UniqueObjectId);  // Set UniqueObjectId
            DA.SetData("ActionState", (int)rhinoBody.ActionState); // Set ActionState
            DA.SetData("Position", rhinoBody.Position);     // Set Position
            DA.SetData("Velocity", rhinoBody.Velocity);     // Set Velocity
            // SetDataList emits one item per element, so list fields appear as lists on their
            // outputs rather than as single items.
            DA.SetDataList("PositionCovariance", rhinoBody.PositionCovariance);  // Set PositionCovariance
            DA.SetData("Confidence", rhinoBody.Confidence);  // Set Confidence
            DA.SetData("HeadPosition", rhinoBody.HeadPosition); // Set HeadPosition
            DA.SetData("Dimensions", rhinoBody.Dimensions); // Set Dimensions
            DA.SetDataList("BoundingBox", rhinoBody.BoundingBox);  // Set BoundingBox
            DA.SetDataList("HeadBoundingBox", rhinoBody.HeadBoundingBox);  // Set HeadBoundingBox
            DA.SetDataList("Keypoints", rhinoBody.Keypoints);  // Set Keypoints
            DA.SetDataList("KeypointConfidence", rhinoBody.KeypointConfidence);  // Set KeypointConfidence
            DA.SetDataList("LocalPositionPerJoint", rhinoBody.LocalPositionPerJoint);  // Set LocalPositionPerJoint
            DA.SetDataList("LocalOrientationPerJoint", rhinoBody.LocalOrientationPerJoint);  // Set LocalOrientationPerJoint
            DA.SetData("GlobalRootOrientation", rhinoBody.GlobalRootOrientation);  // Set GlobalRootOrientation
        }

        protected override System.Drawing.Bitmap Icon => Resources.DECONSTRUCT;
    }
}
