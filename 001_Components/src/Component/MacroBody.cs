/*
 * Turns a RhinoBody into a MacroBody. SolveInstance takes one GHBody, builds a RhinoMacroBody from
 * its value and outputs it wrapped as a GHMacroBody, stopping without a message on missing, null,
 * invalid or empty input. ClippingBox sizes the preview from the first input body.
 */
using System;
using System.Drawing;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Data;
using RhinoData;
using Components.GHData;
using Components.GHParam;
using Components.Properties;

namespace Components.Component
{
    public class MacroBody : GH_Component
    {
        public MacroBody() : base(
            name: "Body to MacroBody",
            nickname: "toMacro",
            description: "将 RhinoBody 转换为抽象的身体 MacroBody",
            category: "BodyAnalytics",
            subCategory: "L2-MacroBody"
        )
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddParameter(new ParamBody(), "Body", "Body", "输入 RhinoBody", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new ParamMacroBody(), "MacroBody", "MacroBody", "输出 MacroBody", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GHBody body = null;
            // No data, a null body or an invalid one ends the solve with nothing on the output.
            if (!DA.GetData(0, ref body)) return;
            if (body == null || !body.IsValid) return;

            RhinoBody rhinoBody = body.Value;
            if (rhinoBody == null) return;

            // The RhinoBody is passed to RhinoMacroBody, then wrapped for the ParamMacroBody
            // output.
            var macro = new GHMacroBody(new RhinoMacroBody(rhinoBody));
            DA.SetData(0, macro);
        }

        public override bool IsPreviewCapable => true;

        public override BoundingBox ClippingBox
        {
            get
            {
                GHBody first = null;
                // Looks at what the input parameter holds right now, not at the component's
                // output.
                if (Params.Input[0].VolatileData != null &&
                    !Params.Input[0].VolatileData.IsEmpty)
                {
                    // Only item 0 of branch 0 counts, so with many bodies the clipping box fits
                    // just the first.
                    var branch = Params.Input[0].VolatileData.get_Branch(0);
                    if (branch != null && branch.Count > 0)
                        first = branch[0] as GHBody;
                }
                if (first != null && first.IsValid)
                    return first.ClippingBox;

                // If there is no valid first body, the box is empty.
                return BoundingBox.Empty;
            }
        }

        protected override Bitmap Icon => Resources.tomacro;

        public override Guid ComponentGuid => new Guid("1EE40CAF-C703-42E2-AB1D-1E1306D1B6E6");
    }
}
