/*
 * Builds one body value from seven wired inputs and returns it wrapped for preview. SolveInstance
 * reads the inputs by their registered names and stops with no output as soon as a required one is
 * missing. Otherwise it packs the inputs into a RhinoBody and sets it on the single Body output,
 * and the optional confidence list may stay empty. The component's ClippingBox then gathers the
 * boxes of whatever that output holds, so the viewport frames the drawn skeleton.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Components.GHData;
using Components.GHParam;
using Data.DTO.Enum;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using RhinoData;

namespace Components.Component
{
    public class ConstructBody : GH_Component
    {

        public ConstructBody() : base("ConstructBody", "Construct",
            "使用 RhinoBody 的组成部分建构RhinoBody",
            "BodyAnalytics", "Data")
        { }

        

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("Id", "Id", "身体/人物的识别编号", GH_ParamAccess.item);
            pManager.AddTextParameter("UniqueObjectId", "UniqueObjectId", "用于帮助识别和跟踪AI检测的唯一ID",GH_ParamAccess.item);
            pManager.AddIntegerParameter("ActionState", "ActionState", "身体/人物的动作状态",GH_ParamAccess.item);
            pManager.AddPointParameter("Position", "Position", "身体/人物的3D质心",GH_ParamAccess.item);
            pManager.AddVectorParameter("Velocity", "Velocity", "身体/人物的3D速度",GH_ParamAccess.item);
            pManager.AddPointParameter("Keypoints", "Keypoints", "表示人体在3D中的一组有用点",GH_ParamAccess.list);
            pManager.AddNumberParameter("KeypointConfidence", "KeypointConfidence", "每个关键点的检测置信度数组",GH_ParamAccess.list);
            // Index 6 is the seventh input registered above, KeypointConfidence, so reordering or
            // inserting inputs changes which one becomes optional.
            pManager[6].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            // ParamBody holds GHBody values, which is the type SolveInstance sets on this output
            // below.
            pManager.AddParameter(new ParamBody(),"Body","Body","身体/人物对象",GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            int id = 0;
            string uniqueObjectId = string.Empty;
            int actionState = 0;
            Point3d position = new Point3d();
            Vector3d velocity = new Vector3d();
            List<Point3d> keypoints = new List<Point3d>();
            List<double> keypointConfidence = new List<double>();
            
            // Zed Body
            
            if (!DA.GetData("Id", ref id)) return;
            // Each lookup uses the exact name registered in RegisterInputParams, and any early
            // return leaves the Body output empty for this solve.
            if (!DA.GetData("UniqueObjectId", ref uniqueObjectId)) return;
            if (!DA.GetData("ActionState", ref actionState)) return;
            if (!DA.GetData("Position", ref position)) return;
            if (!DA.GetData("Velocity", ref velocity)) return;
            if (!DA.GetDataList("Keypoints", keypoints)) return;
            // The return value is ignored because this input is optional: if nothing is wired, the
            // list stays empty and the body gets zero confidences.
            DA.GetDataList("KeypointConfidence", keypointConfidence);
            
            // ActionState is cast without a range check, so an integer with no named state still
            // passes through. Confidences narrow from double to float. Previewing the output needs
            // at least 34 keypoints.
            var rhinoModel = new RhinoBody
            {
                Id = id,
                UniqueObjectId = uniqueObjectId,
                ActionState = (OBJECT_ACTION_STATE)actionState,
                Position = position,
                Velocity = velocity,
                Keypoints = keypoints,
                KeypointConfidence = keypointConfidence.ConvertAll(x => (float)x)
            };
            
            // Wrapping the model in GHBody is what lets the result draw in the viewport and show
            // itself as "Body <Id>".
            DA.SetData("Body", new GHBody(rhinoModel));
        }
         public override bool IsPreviewCapable => true;
        
         public override BoundingBox ClippingBox
         {
             get
             {
                 BoundingBox clippingBox = BoundingBox.Empty;
                 // With no output data, the empty box created above is returned unchanged.
                 if (!Params.Output[0].VolatileData.IsEmpty)
                 {
                     // AllData(true) skips null entries, and items that are not GHBody or carry no
                     // value add nothing to the union.
                     foreach (var item in Params.Output[0].VolatileData.AllData(true))
                     {
                         if (item is GHBody body)
                         {
                             if (body.Value != null)
                                 clippingBox.Union(body.ClippingBox);
                         }
                     }
                 }
         
                 return clippingBox;
             }
         }
         
        protected override System.Drawing.Bitmap Icon => Properties.Resources.CONSTRUCT;
        /// <summary>
        /// Saved definitions find the component by this GUID, so it has to stay unchanged.
        /// </summary>
        public override Guid ComponentGuid => new Guid("6BD82EAB-1CBA-4C39-9DA8-019F692E1FF7");
    }

}
