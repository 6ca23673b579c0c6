/*
 * Collects 34 named skeletal points, one per input, into a single ordered keypoint list.
 * SolveInstance reads the inputs by index in registration order, so each point's position in the
 * list equals the order of its AddPointParameter call. A failed read or a count other than 34
 * raises an error and leaves the output unset. ClippingBox unions the valid points in that output
 * so the viewport can frame the preview.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using Components.GHParam;
using Components.GHData;
using Components.Properties;
using RhinoData;
using Grasshopper.Kernel.Types;
namespace Components.Component
{
    public class ConstructKeypoints : GH_Component
    {
        /// <summary>
        /// Sits on the BodyAnalytics tab and shares the L2-MacroBody panel with ConstructMacroBody.
        /// </summary>
        public ConstructKeypoints()
            : base("ConstructKeypoints", "ConstructKeypoints", "使用各点建构Keypoints", "BodyAnalytics", "L2-MacroBody")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Registration order is the keypoint order: PELVIS becomes index 0 and RIGHT_HEEL
            // index 33, because SolveInstance reads inputs by index. Inserting, removing or
            // reordering a line here shifts the index of every later keypoint in the output.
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
            // HEAD lands at index 26. The face points run through RIGHT_EAR at 31, and the two
            // heels take 32 and 33.
            pManager.AddPointParameter("HEAD", "HEAD", "头部", GH_ParamAccess.item);
            pManager.AddPointParameter("NOSE", "NOSE", "鼻子", GH_ParamAccess.item);
            pManager.AddPointParameter("LEFT_EYE", "LEFT_EYE", "左眼", GH_ParamAccess.item);
            pManager.AddPointParameter("LEFT_EAR", "LEFT_EAR", "左耳", GH_ParamAccess.item);
            pManager.AddPointParameter("RIGHT_EYE", "RIGHT_EYE", "右眼", GH_ParamAccess.item);
            pManager.AddPointParameter("RIGHT_EAR", "RIGHT_EAR", "右耳", GH_ParamAccess.item);
            pManager.AddPointParameter("LEFT_HEEL", "LEFT_HEEL", "左脚跟", GH_ParamAccess.item);
            pManager.AddPointParameter("RIGHT_HEEL", "RIGHT_HEEL", "右脚跟", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // The output is one flat list of points in input order rather than named outputs, so
            // consumers must rely on index positions.
            pManager.AddPointParameter("Keypoints", "Keypoints", "身体/人物的关键点", GH_ParamAccess.list);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // create list
            List<Point3d> keyPoints = new List<Point3d>();

            //add keypoint one by one 
            for (int i = 0; i < Params.Input.Count; i++)
            {
                // The point starts as the default value and is added only after GetData fills it,
                // because a failed read returns first.
                Point3d cur = new Point3d();
                // Reading by index i ties input i to list position i. Any input without data fails
                // here, so all 34 must be supplied before anything is output.
                if (!DA.GetData(i, ref cur))
                {
                    // The index in the message maps back through the registration order; for
                    // example, index 5 is LEFT_SHOULDER.
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Failed to retrieve point at index {i}");
                    return;
                }

                keyPoints.Add(cur);
            }

            // The loop adds one point per registered input, so on reaching this line the count
            // equals Params.Input.Count. The check therefore fires only when the number of
            // registered inputs is not 34.
            if (keyPoints.Count != 34)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "The number of input points must be exactly 34.");
                return;
            }
            DA.SetDataList(0, keyPoints);
        }
        public override bool IsPreviewCapable => true;
        public override BoundingBox ClippingBox
        {
            get
            {
                BoundingBox result = BoundingBox.Empty;
                if (Params.Output[0].VolatileData.IsEmpty)
                    return result;

                foreach (var item in Params.Output[0].VolatileData.AllData(true))
                {
                    // Output items arrive as GH_Point goo. IsValid filters out points whose
                    // coordinates are unset or invalid.
                    var point = item as GH_Point;
                    if (point != null)
                    {
                        if (point.Value.IsValid)
                        {
                            // The Point3d overload of Union stretches the box just enough to
                            // include that point.
                            result.Union(point.Value);
                        }
                    }
                }
                return result;
            }
        }
        /// <summary>
        /// Secondary exposure places the component in the second group of its panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        protected override System.Drawing.Bitmap Icon => Resources.conkey;

        public override Guid ComponentGuid => new Guid("76D288F7-3CAD-45BA-8738-59044C41EFB4");
    }
}
