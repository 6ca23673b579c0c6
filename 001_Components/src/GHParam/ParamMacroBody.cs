/*
 * Defines the parameter for GHMacroBody values under the L2-MacroBody subcategory. Only wires are
 * previewed: DrawViewportWires hands off to Preview_DrawWires, which reaches each item's skeleton
 * drawing, and the mesh pass is left empty. ClippingBox gathers the boxes of non-null items that
 * report themselves valid and returns BoundingBox.Empty when no data is held.
 */
using System;
using System.Drawing;
using Components.GHData;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Components.GHParam
{
    public class ParamMacroBody : GH_Param<GHMacroBody>, IGH_PreviewObject
    {
        public  override GH_Exposure Exposure { get => GH_Exposure.tertiary; }

        public ParamMacroBody() : base("MacroBody", "MacroBody", "Macrobody", "BodyAnalytics", "L2-MacroBody", GH_ParamAccess.item) { }

        public override Guid ComponentGuid => new Guid("06A2F7F1-0535-4C63-BAA6-CEDFFC1E42E9");

        /// <summary>
        /// Hidden is the preview on/off flag required by IGH_PreviewObject, and here it is only
        /// stored.
        /// </summary>
        public bool Hidden { get; set; }
        
        public bool IsPreviewCapable => true;
        
        public BoundingBox ClippingBox
        {
            get
            {
                BoundingBox clippingBox = BoundingBox.Empty;

                if (m_data.IsEmpty)
                    return clippingBox;
                
                foreach (GHMacroBody item in m_data.NonNulls)
                {
                    if (item.IsValid)
                        clippingBox.Union(item.ClippingBox);
                }

                return clippingBox;
            }
        }

        
        public void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            // 人体数据不需要绘制网格
        }

        public void DrawViewportWires(IGH_PreviewArgs args)
        {
            Preview_DrawWires(args);
        }

        protected override Bitmap Icon => Properties.Resources.macro;
    }
}
