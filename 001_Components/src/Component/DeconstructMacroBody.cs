/*
 * Exposes the parts of a macro body object as separate Grasshopper outputs and previews the body's
 * keypoints. SolveInstance unwraps the wrapper's Value and writes its id, keypoints, per-joint
 * local positions and orientations and root orientation by output name. It then walks the input
 * data and tries to mark the wrapper's preview as hidden. ClippingBox and DrawViewportWires both
 * read every input body whose Value is not null. ClippingBox joins their clipping boxes so the
 * viewport keeps in view the gray keypoints that DrawViewportWires draws.
 */
using Components.GHData;
using Components.GHParam;
using Grasshopper.Kernel;
using Rhino.Geometry;
using RhinoData;
using System;
using System.Drawing;

namespace Components.Component
{
    public class DeconstructMacroBody : GH_Component
    {
        /// <summary>
        /// The base arguments are name, nickname, description, tab and panel; the component goes in
        /// the L2-MacroBody panel.
        /// </summary>
        public DeconstructMacroBody()
          : base("DeconstructMacroBody",
                 "DeconstructMacroBody",
                 "将 MacroBody 分解为其组成部分",
                 "BodyAnalytics",
                 "L2-MacroBody")
        {
        }

        public override Guid ComponentGuid
        {
            // Saved definitions refer to the component by this GUID, so it must not change.
            get { return new Guid("9930BACC-6715-4C41-B427-7BAC7C9634E7"); }
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Uses the project's own parameter type so that only GHMacroBody wrappers reach
            // SolveInstance and the preview code, which both test for that type.
            pManager.AddParameter(
                new ParamMacroBody(),
                "MacroBody", "MacroBody", "宏观的身体/人物对象",
                GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddIntegerParameter("Id", "Id", "身体/人物的识别编号", GH_ParamAccess.item);
            pManager.AddTextParameter("UniqueObjectId", "UniqueObjectId", "用于帮助识别和跟踪AI检测的唯一ID", GH_ParamAccess.item);
            // The three list outputs are filled with SetDataList. The two joint lists are generic,
            // so their items pass through without conversion.
            pManager.AddPointParameter("Keypoints", "Keypoints", "表示人体在3D中的一组有用点", GH_ParamAccess.list);
            pManager.AddGenericParameter("LocalPositionPerJoint", "LocalPositionPerJoint", "关节点基于父节点的局部位置信息", GH_ParamAccess.list);
            pManager.AddGenericParameter("LocalOrientationPerJoint", "LocalOrientationPerJoint", "关节相对于其父关节的局部旋转信息", GH_ParamAccess.list);
            pManager.AddGenericParameter("GlobalRootOrientation", "GlobalRootOrientation", "根关节（Root Joint）在全局坐标系中的旋转方向", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // 1. 从 GH 中读取输入数据
            GHMacroBody ghMacroBody = null;
            // With no input data, GetData returns false and nothing is output.
            if (!DA.GetData("MacroBody", ref ghMacroBody))
                return;

            // 2. 获取 RhinoMacroBody 对象
            RhinoMacroBody macroBody = ghMacroBody.Value;
            // A wrapper without a body is skipped, as the previews skip it.
            if (macroBody == null)
                return;

            // Each output name here must match one registered in RegisterOutputParams, since the
            // outputs are looked up by string.
            DA.SetData("Id", macroBody.Id);
            DA.SetData("UniqueObjectId", macroBody.UniqueObjectId);
            DA.SetDataList("Keypoints", macroBody.Keypoints);
            DA.SetDataList("LocalPositionPerJoint", macroBody.LocalPositionPerJoint);
            DA.SetDataList("LocalOrientationPerJoint", macroBody.LocalOrientationPerJoint);
            DA.SetData("GlobalRootOrientation", macroBody.GlobalRootOrientation);


            // 遍历所有输入参数
            foreach (var param in Params.Input)
            {
                // 获取当前参数的所有非空数据
                foreach (var inputGoo in param.VolatileData.AllData(true))
                {
                    // 检查数据是否属于 GHMacroBody
                    if (inputGoo is GHMacroBody src)
                    {
                        // 将数据转换为可隐藏的对象
                        IGH_PreviewObject dst = null;
                        // The cast is tried on the wrapper read at the start of this solve, once
                        // for every GHMacroBody item found in any input. On success, Hidden is set
                        // on the cast result; otherwise a line is written to the Rhino command
                        // history.
                        if (ghMacroBody.CastTo(ref dst))
                        {
                            dst.Hidden = true; // 隐藏对象
                        }
                        else
                        {
                            Rhino.RhinoApp.WriteLine($"无法将 GHMacroBody 转换为 IGH_PreviewObject");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns on preview so that ClippingBox and DrawViewportWires are used.
        /// </summary>
        public override bool IsPreviewCapable => true;

        /// <summary>
        /// 设置组件整体预览裁剪界的辅助方法
        /// </summary>
        public override BoundingBox ClippingBox
        {
            get
            {
                // Starting from Empty means the box stays empty when the input holds no body with
                // a value.
                BoundingBox bbox = BoundingBox.Empty;

                // 确保输入参数存在且有数据
                if (!Params.Input[0].VolatileData.IsEmpty)
                {
                    // 遍历所有的输入数据
                    foreach (var inputGoo in Params.Input[0].VolatileData.AllData(true))
                    {
                        // 检查数据是否是有效的 GHMacroBody 并且 Value 不是 null
                        if (inputGoo is GHMacroBody ghMacroBody && ghMacroBody.Value != null)
                        {
                            // 将当前数据的 ClippingBox 添加到总 BoundingBox 中
                            bbox.Union(ghMacroBody.ClippingBox);
                        }
                    }
                }
                return bbox;
            }
        }

        /// <summary>
        /// 重载以自定义视图中绘制的点
        /// </summary>
        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            if (Params.Input[0].VolatileData.IsEmpty)
                return;

            foreach (var inputGoo in Params.Input[0].VolatileData.AllData(true))
            {
                // Wrappers whose Value is null are skipped here, as they are in ClippingBox.
                if (inputGoo is GHMacroBody ghMacroBody && ghMacroBody.Value != null)
                {
                    var macroBody = ghMacroBody.Value;

                    // 绘制点
                    foreach (var pt in macroBody.Keypoints)
                    {
                        // Keypoints are drawn as simple 2-pixel gray points, one shade lighter
                        // than the dark gray used by the keypoint splitters.
                        args.Display.DrawPoint(pt, Rhino.Display.PointStyle.Simple, 2, Color.Gray);
                    }
                }
            }
        }

        protected override System.Drawing.Bitmap Icon
        {
            get { return Properties.Resources.demacro; }
        }
    }
}
