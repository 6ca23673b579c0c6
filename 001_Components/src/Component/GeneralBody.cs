/*
 * Turns a RhinoBody into a GeneralBody. SolveInstance reads one GHBody and builds a
 * RhinoGeneralBody from its value, wrapped as a GHGeneralBody; it stops quietly on missing, null
 * or invalid input or an empty body value. ClippingBox gives the preview the bounds of the first
 * input body.
 */
using System;
using System.Drawing;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Components.GHData;
using Components.GHParam;
using Data;
using RhinoData;
using Components.Properties;

namespace Components.Component
{
    public class GeneralBody : GH_Component
    {
        public GeneralBody() : base(
            name: "Body to GeneralBody",
            nickname: "toGeneral",
            description: "将 RhinoBody 转换为抽象的身体 GeneralBody",
            category: "BodyAnalytics",
            subCategory: "L1-GeneralBody"
        )
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddParameter(new ParamBody(), "Body", "Body", "输入 RhinoBody", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new ParamGeneralBody(), "GeneralBody", "GeneralBody", "输出 GeneralBody", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GHBody body = null;
            // Returns with no output and no message when nothing arrives or the body is invalid.
            if (!DA.GetData(0, ref body)) return;
            if (body == null || !body.IsValid) return;

            RhinoBody rhinoBody = body.Value;
            if (rhinoBody == null) return;

            // The RhinoBody goes into RhinoGeneralBody, and the result is wrapped so a
            // ParamGeneralBody output can carry it.
            var general = new GHGeneralBody(new RhinoGeneralBody(rhinoBody));
            DA.SetData(0, general);
        }

        public override bool IsPreviewCapable => true;

        public override BoundingBox ClippingBox
        {
            get
            {
                GHBody first = null;
                // Reads the input parameter's current volatile data directly instead of the solved
                // output.
                if (Params.Input[0].VolatileData != null &&
                    !Params.Input[0].VolatileData.IsEmpty)
                {
                    // Only the first item of the first branch is used; with several bodies, the
                    // box covers that one alone.
                    var branch = Params.Input[0].VolatileData.get_Branch(0);
                    if (branch != null && branch.Count > 0)
                        first = branch[0] as GHBody;
                }
                if (first != null && first.IsValid)
                    return first.ClippingBox;

                // Without a valid first body, the box is empty.
                return BoundingBox.Empty;
            }
        }

        protected override Bitmap Icon => Resources.togeneral;

        public override Guid ComponentGuid => new Guid("862FC5D9-DC5E-4DD7-97F6-CADE4ABB0C91");
    }
}
