/*
 * Exposes each part of a general body object as its own Grasshopper output. The constructor places
 * the component in the BodyAnalytics tab under the L1-GeneralBody panel. The two Register methods
 * declare one body input and ten outputs. SolveInstance unwraps the input's Value and copies each
 * property to the output of the same name. Because outputs are written by name string, each name
 * passed to SetData must match a name registered in RegisterOutputParams.
 */
using Components.GHData;
using Components.GHParam;
using Grasshopper.Kernel;
using RhinoData;
using System;
using System.Drawing;
using Rhino.Geometry;

namespace Components.Component
{
    /// <summary>
    /// 将 GHGeneralBody 数据分解为各个部分
    /// </summary>
    public class DeconstructGeneralBody : GH_Component
    {
        /// <summary>
        /// The base arguments are name, nickname, description, tab and panel, in that order; the
        /// tab and panel strings decide where the component appears in the toolbar.
        /// </summary>
        public DeconstructGeneralBody()
          : base("DeconstructGeneralBody",
                 "DeconstructGeneralBody",
                 "将 GeneralBody 分解为其组成部分",
                 "BodyAnalytics",
                 "L1-GeneralBody")
        {
        }

        /// <summary>
        /// Gets the unique ID for this component.
        /// </summary>
        public override Guid ComponentGuid
        {
            // Saved definitions find this component by its GUID, so the value has to stay fixed; a
            // new value would make existing files lose the component.
            get { return new Guid("13D4F48A-66E0-40A6-8648-E3125123F557"); }
        }

        /// <summary>
        /// 注册输入部分
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Uses the project's own parameter type so that only GHGeneralBody wrappers reach
            // SolveInstance; item access runs SolveInstance once per body.
            pManager.AddParameter(
                new ParamGeneralBody(),
                "GeneralBody", "GeneralBody", "抽象的身体/人物对象",
                GH_ParamAccess.item);
        }

        /// <summary>
        /// 注册输出部分
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("Id", "Id", "身体/人物的识别编号", GH_ParamAccess.item);
            pManager.AddTextParameter("UniqueObjectId", "UniqueObjectId", "用于帮助识别和跟踪AI检测的唯一ID", GH_ParamAccess.item);
            pManager.AddPointParameter("Position", "Position", "身体/人物的3D质心", GH_ParamAccess.item);
            pManager.AddVectorParameter("Velocity", "Velocity", "身体/人物的3D速度", GH_ParamAccess.item);
            pManager.AddLineParameter("CenterAxis", "CenterAxis", "身体/人物的中心轴线", GH_ParamAccess.item);
            // This is the only list output. SetDataList in SolveInstance fills it with the body's
            // box points, while every other output takes a single item.
            pManager.AddPointParameter("BoundingBox", "BoundingBox", "身体/人物的3D边界框，表示为八个3D点", GH_ParamAccess.list);
            pManager.AddVectorParameter("Dimensions", "Dimensions", "身体/人物的3D尺寸：宽度、高度、长度", GH_ParamAccess.item);
            pManager.AddGeometryParameter("BoundingColumn", "BoundingColumn", "身体/人物占据的圆柱空间", GH_ParamAccess.item);
            pManager.AddNumberParameter("Radius", "Radius", "身体/人物占据的圆柱空间半径", GH_ParamAccess.item);
            // Declared generic, so whatever object the body holds as its orientation passes
            // through without conversion to a Grasshopper geometry type.
            pManager.AddGenericParameter("Orientation", "Orientation", "身体/人物朝向（两个肩膀连线的垂直方向）", GH_ParamAccess.item);
        }

        /// <summary>
        /// SolveInstance：核心逻辑，当输入数据发生变化时自动触发
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {

            // 1. 从 GH 中读取输入数据
            GHGeneralBody ghGeneralBody = null;
            // When the input has no data, GetData returns false and the solve ends before any
            // output is written, which leaves all ten outputs empty for this iteration.
            if (!DA.GetData("GeneralBody", ref ghGeneralBody))
                return;

            // 2. 获取 RhinoGeneralBody 对象
            RhinoGeneralBody generalBody = ghGeneralBody.Value;

            // 3. 将 Id 输出
            DA.SetData("Id", generalBody.Id);

            // 4. 将 UniqueObjectId 输出
            DA.SetData("UniqueObjectId", generalBody.UniqueObjectId);

            // 5. 将 Position（Point3d）输出
            DA.SetData("Position", generalBody.Position);

            // 6. 将 Velocity（Vector3d）输出
            DA.SetData("Velocity", generalBody.Velocity);

            // 7. 将 CenterAxis（Line）输出
            DA.SetData("CenterAxis", generalBody.CenterAxis);

            // 8. 将 Dimensions（Vector3d）输出
            DA.SetData("Dimensions", generalBody.Dimensions);

            // 9. 将 BoundingBox（Point3d 的列表）输出
            DA.SetDataList("BoundingBox", generalBody.BoundingBox);

            // 10. 将 BoundingColumn（Cylinder 或其他几何类型）输出
            DA.SetData("BoundingColumn", generalBody.BoundingColumn);

            // 11. 将 Radius（double）输出
            DA.SetData("Radius", generalBody.Radius);

            // 12. 将 Orientation（object 类型）输出
            DA.SetData("Orientation", generalBody.Orientation);
        }



        /// <summary>
        /// 组件图标
        /// </summary>
        protected override Bitmap Icon
        {
            get { return Properties.Resources.degeneral; }
        }

    }
}
