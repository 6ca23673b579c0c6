/*
 * Defines the parameter for GHGeneralBody values under the L1-GeneralBody subcategory. Unlike
 * ParamBody and ParamMacroBody, it forwards both preview passes, so each item's shaded box and
 * column show as well as its outlines. ClippingBox unions the boxes of non-null valid items and
 * stays BoundingBox.Empty when nothing is stored.
 */
using System;
using System.Drawing;
using Components.GHData;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Components.GHParam
{
    public class ParamGeneralBody : GH_Param<GHGeneralBody>, IGH_PreviewObject
    {
        public  override GH_Exposure Exposure { get => GH_Exposure.tertiary; }

        public ParamGeneralBody() : base("GeneralBody", "GeneralBody", "GeneralBody", "BodyAnalytics", "L1-GeneralBody", GH_ParamAccess.item) { }

        public override Guid ComponentGuid => new Guid("EE4DE67D-EF75-4494-9686-DFDAD2F9EAAF");
        
        public bool Hidden { get; set; }

        public bool IsPreviewCapable => true;

        public BoundingBox ClippingBox
        {
            get
            {
                BoundingBox clippingBox = BoundingBox.Empty;

                if (m_data.IsEmpty)
                    return clippingBox;
                
                foreach (GHGeneralBody item in m_data.NonNulls)
                {
                    if (item.IsValid)
                        clippingBox.Union(item.ClippingBox);
                }

                return clippingBox;
            }
        }

        public void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            // Forwarding here routes the parameter's shaded pass to
            // GHGeneralBody.DrawViewportMeshes.
            Preview_DrawMeshes(args);
        }

        public void DrawViewportWires(IGH_PreviewArgs args)
        {
            Preview_DrawWires(args);
        }

        protected override Bitmap Icon => Properties.Resources.general;
    }
}
