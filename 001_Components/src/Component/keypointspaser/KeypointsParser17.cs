/*
 * A Grasshopper component that turns a text tree of 17-point skeletons into one point list per
 * joint. SolveInstance reads the whole tree at once and keeps only branches with exactly 17
 * strings. It parses each string with ParsePoint3d, appends the point to the list for the joint at
 * that position, and then sets the 17 outputs by name. If no branch has 17 items, it reports an
 * error and sets no outputs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace Components.Component.keypointspaser
{
    public class KeypointsParser17 : GH_Component
    {
        /// <summary>
        /// The arguments are name, nickname, description, category and subcategory, which place the
        /// component on the Processing panel of the BodyAnalytics tab.
        /// </summary>
        public KeypointsParser17()
          : base("KeypointsParser17", "KP17", "解析17个关键点数据", "BodyAnalytics", "Processing")
        {
        }

        /// <summary>
        /// Tree access makes SolveInstance run once for the whole tree rather than once per branch.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("FileKeypoints", "KP", "来自文件的关键点数据的树形结构", GH_ParamAccess.tree);
        }

        /// <summary>
        /// These output names must stay identical to keypointNames in SolveInstance, because the
        /// outputs are set by name.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddPointParameter("Hip", "Hip", "Hip", GH_ParamAccess.list);
            pManager.AddPointParameter("RHip", "RHip", "RHip", GH_ParamAccess.list);
            pManager.AddPointParameter("RKnee", "RKnee", "RKnee", GH_ParamAccess.list);
            pManager.AddPointParameter("RFoot", "RFoot", "RFoot", GH_ParamAccess.list);
            pManager.AddPointParameter("LHip", "LHip", "LHip", GH_ParamAccess.list);
            pManager.AddPointParameter("LKnee", "LKnee", "LKnee", GH_ParamAccess.list);
            pManager.AddPointParameter("LFoot", "LFoot", "LFoot", GH_ParamAccess.list);
            pManager.AddPointParameter("Spine", "Spine", "Spine", GH_ParamAccess.list);
            pManager.AddPointParameter("Thorax", "Thorax", "Thorax", GH_ParamAccess.list);
            pManager.AddPointParameter("Neck", "Neck", "Neck", GH_ParamAccess.list);
            pManager.AddPointParameter("Head", "Head", "Head", GH_ParamAccess.list);
            pManager.AddPointParameter("LShoulder", "LShoulder", "LShoulder", GH_ParamAccess.list);
            pManager.AddPointParameter("LElbow", "LElbow", "LElbow", GH_ParamAccess.list);
            pManager.AddPointParameter("LWrist", "LWrist", "LWrist", GH_ParamAccess.list);
            pManager.AddPointParameter("RShoulder", "RShoulder", "RShoulder", GH_ParamAccess.list);
            pManager.AddPointParameter("RElbow", "RElbow", "RElbow", GH_ParamAccess.list);
            pManager.AddPointParameter("RWrist", "RWrist", "RWrist", GH_ParamAccess.list);

        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Step 1: 获取输入数据树
            if (!DA.GetDataTree(0, out Grasshopper.Kernel.Data.GH_Structure<Grasshopper.Kernel.Types.GH_String> KP))
            {
                return; // 如果数据无效，直接退出
            }

            // Step 2: 准备一个字典存储 17 个关键点的结果
            var keypointsData = new Dictionary<string, List<Point3d>>();
            // Position i in a branch maps to keypointNames[i], the same joint order as
            // Utils2.Keypoints.
            var keypointNames = new List<string>
    {
        "Hip", "RHip", "RKnee", "RFoot", "LHip", "LKnee", "LFoot",
        "Spine", "Thorax", "Neck", "Head", "LShoulder", "LElbow",
        "LWrist", "RShoulder", "RElbow", "RWrist"
    };

            // 初始化字典
            foreach (var name in keypointNames)
            {
                keypointsData[name] = new List<Point3d>();
            }

            // Step 3: 遍历每个分支
            bool found17 = false; // 标记是否找到符合要求的分支
            foreach (var path in KP.Paths)
            {
                var branch = KP.get_Branch(path).Cast<Grasshopper.Kernel.Types.GH_String>().Select(kp => kp.Value).ToList();

                // 检查是否有 17 个字符串
                if (branch.Count == 17)
                {
                    found17 = true;

                    // 将字符串解析为点并分配到对应的关键点
                    for (int i = 0; i < branch.Count; i++)
                    {
                        var point = ParsePoint3d(branch[i]);
                        // Strings that fail to parse are dropped, so joint lists can end up with
                        // different lengths. Example: if one branch's fourth string is bad, RFoot
                        // gets one point fewer than Hip, and its later entries no longer line up
                        // by branch.
                        if (point.HasValue)
                        {
                            keypointsData[keypointNames[i]].Add(point.Value);
                        }
                    }
                }
            }

            // 添加运行时消息
            if (!found17)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "所有分支的关键点数量都不是 17。请检查输入数据，按照关键点数量选择适配的KeypointsParser电池。");
                return;
            }

            // Step 4: 输出每个关键点的结果
            foreach (var name in keypointsData.Keys)
            {
                DA.SetDataList(name, keypointsData[name]);
            }
        }

        /// <summary>
        /// Accepts "x y z", "x,y,z" or either form wrapped in braces. Commas become separators, so
        /// decimal-comma numbers break into extra parts and are rejected. TryParse reads dot decimals
        /// whatever the machine's culture.
        /// </summary>
        private Point3d? ParsePoint3d(string s)
        {
            if (string.IsNullOrWhiteSpace(s))
                return null;

            s = s.Trim();
            if (s.StartsWith("{") && s.EndsWith("}"))
            {
                s = s.Substring(1, s.Length - 2).Trim();
            }

            // Example: "{0.1,-2,3e2}" becomes "0.1 -2 3e2", which splits into three parts and
            // parses to (0.1, -2, 300), since NumberStyles.Float accepts the sign and the
            // exponent.
            var parts = s.Replace(",", " ").Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // Any part count other than three, such as two numbers or four, gives null.
            if (parts.Length != 3)
                return null;

            if (double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double x) &&
                double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double y) &&
                double.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out double z))
            {
                return new Point3d(x, y, z);
            }

            return null;
        }

        /// <summary>
        /// Grasshopper identifies the component in saved definitions by this GUID, so it must not
        /// change.
        /// </summary>
        public override Guid ComponentGuid
        {
            get { return new Guid("E3969B59-575A-4D83-B3EE-B82A12BB2CDC"); }
        }

        /// <summary>
        /// Secondary exposure places the component in the second group of its panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Components.Properties.Resources.KP17;
            }
        }
    }
}
