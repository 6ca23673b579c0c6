/*
 * Defines the Grasshopper parameter that carries GHBody values and previews them. Wire drawing is
 * handed to Preview_DrawWires, which calls each item's DrawViewportWires, and the mesh pass draws
 * nothing. ClippingBox unions the boxes of all non-null valid items and returns BoundingBox.Empty
 * when the parameter holds no data.
 */
using System;
using System.Drawing;
using Components.GHData;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Components.GHParam
{
    public class ParamBody : GH_Param<GHBody>, IGH_PreviewObject
    {
        /// <summary>
        /// Tertiary exposure places the parameter in the third group of its toolbar panel.
        /// </summary>
        public  override GH_Exposure Exposure { get => GH_Exposure.tertiary; }

        public ParamBody() : base("Body", "Body", "body", "BodyAnalytics", "Data", GH_ParamAccess.item) { }

        /// <summary>
        /// Saved definitions find this parameter by its GUID, so the GUID must not change.
        /// </summary>
        public override Guid ComponentGuid => new Guid("A4A7002E-D5D2-0BBE-F25B-FADA9682F066");
        
        public bool Hidden { get; set; }
    
        public bool IsPreviewCapable => true;
    
        public BoundingBox ClippingBox
        {
            get
            {
                BoundingBox clippingBox = BoundingBox.Empty;
            
                if (m_data.IsEmpty)
                    return clippingBox;
            
                foreach (GHBody item in m_data.NonNulls)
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
    
        protected override Bitmap Icon => Properties.Resources.body;
    }
}
