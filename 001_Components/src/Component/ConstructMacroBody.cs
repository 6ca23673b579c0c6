/*
 * Builds a GHMacroBody from an id, a tracking id, keypoints, per-joint local positions and
 * rotations, and a root rotation. SolveInstance reads each input by name, returns without output
 * at the first failed read, fills a RhinoMacroBody with the values and emits it wrapped.
 * ClippingBox unions the clipping boxes of the emitted bodies for the viewport preview.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using Components.GHParam;
using Components.GHData;
using Components.Properties;
using RhinoData;

namespace Components.Component
{
    public class ConstructMacroBody : GH_Component
    {
        public ConstructMacroBody()
            : base("ConstructMacroBody", "ConstructMacroBody", "使用 MacroBody 的组成部分建构MacroBody", "BodyAnalytics", "L2-MacroBody")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddIntegerParameter("Id", "Id", "身体/人物的识别编号", GH_ParamAccess.item);
            pManager.AddTextParameter("UniqueObjectId", "UniqueObjectId", "用于帮助识别和跟踪AI检测的唯一ID", GH_ParamAccess.item);
            pManager.AddPointParameter("Keypoints", "Keypoints", "表示人体在3D中的一组有用点", GH_ParamAccess.list);
            // This is a generic input, but SolveInstance reads it into a list of Point3d, so its
            // items must convert to points.
            pManager.AddGenericParameter("LocalPositionPerJoint", "LocalPositionPerJoint", "关节点基于父节点的局部位置信息", GH_ParamAccess.list);
            // Read into a list of Quaternion, so its items must convert to that type. The same
            // holds for GlobalRootOrientation, which is read as a single Quaternion.
            pManager.AddGenericParameter("LocalOrientationPerJoint", "LocalOrientationPerJoint", "关节相对于其父关节的局部旋转信息", GH_ParamAccess.list);
            pManager.AddGenericParameter("GlobalRootOrientation", "GlobalRootOrientation", "根关节（Root Joint）在全局坐标系中的旋转方向", GH_ParamAccess.item);
           
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new ParamMacroBody(), "MacroBody", "MacroBody", "宏观的身体/人物对象", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            int id = 0;
            string uniqueObjectId = string.Empty;
            List<Point3d> keypoints = new List<Point3d>();
            List<Point3d> localPositionPerJoint = new List<Point3d>();
            List<Quaternion> localOrientationPerJoint = new List<Quaternion>();
            Quaternion globalRootOrientation = new Quaternion();
       

            if (!DA.GetData("Id", ref id)) return;
            if (!DA.GetData("UniqueObjectId", ref uniqueObjectId)) return;
            // No count is compared between Keypoints, LocalPositionPerJoint and
            // LocalOrientationPerJoint, so each list is stored with whatever length it arrives
            // with.
            if (!DA.GetDataList("Keypoints", keypoints)) return;
            if (!DA.GetDataList("LocalPositionPerJoint", localPositionPerJoint)) return;
            if (!DA.GetDataList("LocalOrientationPerJoint", localOrientationPerJoint)) return;
            if (!DA.GetData("GlobalRootOrientation", ref globalRootOrientation)) return;

            RhinoMacroBody rhinoMacroBody = new RhinoMacroBody
            {
                Id = id,
                UniqueObjectId = uniqueObjectId,
                Keypoints = keypoints,
                LocalPositionPerJoint = localPositionPerJoint,
                LocalOrientationPerJoint = localOrientationPerJoint,
                GlobalRootOrientation = globalRootOrientation
            };

            // Wrapping as GHMacroBody gives the output the goo type that ParamMacroBody carries
            // and that ClippingBox checks for.
            var ghMacroBody = new GHMacroBody(rhinoMacroBody);

            DA.SetData("MacroBody", ghMacroBody);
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
                    // AllData(true) skips nulls. The cast and the Value check keep only populated
                    // GHMacroBody items, whose boxes accumulate into result.
                    var macroBody = item as GHMacroBody;
                    if (macroBody != null)
                    {
                        if (macroBody.Value != null)
                        {
                            result.Union(macroBody.ClippingBox);
                        }
                    }
                }

                return result;
            }
        }
        protected override System.Drawing.Bitmap Icon => Resources.conmacro;

        /// <summary>
        /// The GUID identifies the component in saved definitions and must stay unchanged.
        /// </summary>
        public override Guid ComponentGuid => new Guid("0ED95746-F4DE-402A-B05C-2202CCF83897");

    }
}
