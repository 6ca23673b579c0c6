/*
 * Assembles a GHGeneralBody from ten separately supplied parts in a Grasshopper component.
 * SolveInstance reads every input by name, stops without output as soon as any read fails, copies
 * the values into a RhinoGeneralBody and emits it wrapped on the single output. ClippingBox then
 * unions the clipping boxes of the bodies in that output so the viewport can frame the preview.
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
    public class ConstructGeneralBody : GH_Component
    {
        /// <summary>
        /// The base arguments are name, nickname, description, tab and panel, which place the
        /// component on the BodyAnalytics tab under L1-GeneralBody.
        /// </summary>
        public ConstructGeneralBody()
            : base("ConstructGeneralBody", "ConstructGeneralBody", "使用 GeneralBody 的组成部分建构GeneralBody", "BodyAnalytics", "L1-GeneralBody")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Input names registered here are the keys SolveInstance passes to GetData, so
            // renaming one means renaming its lookup as well.
            pManager.AddIntegerParameter("Id", "Id", "身体/人物的识别编号", GH_ParamAccess.item);
            pManager.AddTextParameter("UniqueObjectId", "UniqueObjectId", "用于帮助识别和跟踪AI检测的唯一ID", GH_ParamAccess.item);
            pManager.AddPointParameter("Position", "Position", "身体/人物的3D质心", GH_ParamAccess.item);
            pManager.AddVectorParameter("Velocity", "Velocity", "身体/人物的3D速度", GH_ParamAccess.item);
            pManager.AddLineParameter("CenterAxis", "CenterAxis", "身体/人物的中心轴线", GH_ParamAccess.item);
            // BoundingBox is the only list input. Its point count is not checked anywhere here, so
            // the list is stored exactly as it arrives.
            pManager.AddPointParameter("BoundingBox", "BoundingBox", "身体/人物的3D边界框，表示为八个3D点", GH_ParamAccess.list);
            pManager.AddVectorParameter("Dimensions", "Dimensions", "身体/人物的3D尺寸：宽度、高度、长度", GH_ParamAccess.item);
            // Registered as generic geometry but read into a Cylinder, so the read succeeds only
            // when Grasshopper can convert the incoming value to one.
            pManager.AddGeometryParameter("BoundingColumn", "BoundingColumn", "身体/人物占据的圆柱空间", GH_ParamAccess.item);
            pManager.AddNumberParameter("Radius", "Radius", "身体/人物占据的圆柱空间半径", GH_ParamAccess.item);
            // Orientation is likewise generic and is read into a Vector3d further down.
            pManager.AddGenericParameter("Orientation", "Orientation", "身体/人物朝向（两个肩膀连线的垂直方向）", GH_ParamAccess.item);
           
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new ParamGeneralBody(), "GeneralBody", "GeneralBody", "抽象的身体/人物对象", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            int id = 0;
            string uniqueObjectId = string.Empty;
            Point3d position = new Point3d();
            Vector3d velocity = new Vector3d();
            Line centerAxis = new Line();
            List<Point3d> boundingBox = new List<Point3d>();
            Vector3d dimensions = new Vector3d();
            Cylinder boundingColumn = new Cylinder();
            double rad = 0;
      
            Vector3d orientation = new Vector3d();

            // Each GetData returns false when its input has no usable data. Returning then leaves
            // GeneralBody without a value for this iteration.
            if (!DA.GetData("Id", ref id)) return;
            if (!DA.GetData("UniqueObjectId", ref uniqueObjectId)) return;
            if (!DA.GetData("Position", ref position)) return;
            if (!DA.GetData("Velocity", ref velocity)) return;
            if (!DA.GetData("CenterAxis", ref centerAxis)) return;
            if (!DA.GetDataList("BoundingBox", boundingBox)) return;
            if (!DA.GetData("Dimensions", ref dimensions)) return;
            if (!DA.GetData("BoundingColumn", ref boundingColumn)) return;
            if (!DA.GetData("Radius", ref rad)) return;
            if (!DA.GetData("Orientation", ref orientation)) return;

            RhinoGeneralBody rhinoGeneralBody = new RhinoGeneralBody
            {
                Id = id,
                UniqueObjectId = uniqueObjectId,
                Position = position,
                Velocity = velocity,
                CenterAxis = centerAxis,
                BoundingBox = boundingBox,
                Dimensions = dimensions,
                BoundingColumn = boundingColumn,
                Radius = rad,
                Orientation = orientation
            };

            // Wrapping gives the body the GHGeneralBody goo type that the output parameter carries
            // and that ClippingBox looks for.
            var ghGeneralBody = new GHGeneralBody(rhinoGeneralBody);

            DA.SetData("GeneralBody", ghGeneralBody);
        }

        public override bool IsPreviewCapable => true;
        public override BoundingBox ClippingBox
        {
            get
            {
                BoundingBox result = BoundingBox.Empty;
                if (Params.Output[0].VolatileData.IsEmpty)
                    return result;

                // AllData(true) walks every branch and skips nulls. The cast and the Value test
                // drop anything that is not a populated GHGeneralBody.
                foreach (var item in Params.Output[0].VolatileData.AllData(true))
                {
                    var generalBody = item as GHGeneralBody;
                    if (generalBody != null)
                    {
                        if (generalBody.Value != null)
                        {
                            // Union grows result in place, so after the loop it encloses the
                            // clipping box of every body in the output.
                            result.Union(generalBody.ClippingBox);
                        }
                    }
                }

                return result;
            }
        }
        protected override System.Drawing.Bitmap Icon => Resources.congeneral;

        /// <summary>
        /// Grasshopper stores this GUID in saved definitions to find the component, so it must stay
        /// unchanged.
        /// </summary>
        public override Guid ComponentGuid => new Guid("2C975EE1-D270-47BA-BCCB-90927B85A02C");
    }
}
