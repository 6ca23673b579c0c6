using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Components.Component.keypointspaser
{
    /// <summary>
    /// Same pipeline as the other parsers, for branches of exactly 38 coordinate strings.
    /// </summary>
    public class KeypointsParser38 : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the KeypointsParser38 class.
        /// </summary>
        public KeypointsParser38()
          : base("KeypointsParser38", "KP38", "解析38个关键点数据", Constants.CATEGORY_NAME, Constants.SUBCATEGORY_NAME_PROCESSING)
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Tree access lets every branch be read in one solve. Each output collects one point
            // per valid branch, in path order.
            pManager.AddTextParameter("FileKeypoints", "KP", "来自文件的关键点数据的树形结构", GH_ParamAccess.tree);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Mapping the keypoints into Point output params.
            pManager.AddPointParameter("Pelvis", "Pelvis", "Pelvis", GH_ParamAccess.list);
            // Outputs here are written by index, not name, so this registration order must match
            // keypointNames_detail exactly. Inserting or reordering a parameter shifts every joint
            // that follows it.
            pManager.AddPointParameter("Spine1", "Spine1", "Spine1", GH_ParamAccess.list);
            pManager.AddPointParameter("Spine2", "Spine2", "Spine2", GH_ParamAccess.list);
            pManager.AddPointParameter("Spine3", "Spine3", "Spine3", GH_ParamAccess.list);
            pManager.AddPointParameter("Neck", "Neck", "Neck", GH_ParamAccess.list);
            pManager.AddPointParameter("Nose", "Nose", "Nose", GH_ParamAccess.list);
            pManager.AddPointParameter("LeftEye", "LeftEye", "LeftEye", GH_ParamAccess.list);
            pManager.AddPointParameter("RightEye", "RightEye", "RightEye", GH_ParamAccess.list);
            pManager.AddPointParameter("LeftEar", "LeftEar", "LeftEar", GH_ParamAccess.list);
            pManager.AddPointParameter("RightEar", "RightEar", "RightEar", GH_ParamAccess.list);
            pManager.AddPointParameter("LeftClavicle", "LeftClavicle", "LeftClavicle", GH_ParamAccess.list);
            pManager.AddPointParameter("RightClavicle", "RightClavicle", "RightClavicle", GH_ParamAccess.list);
            pManager.AddPointParameter("LeftShoulder", "LeftShoulder", "LeftShoulder", GH_ParamAccess.list);
            pManager.AddPointParameter("RightShoulder", "RightShoulder", "RightShoulder", GH_ParamAccess.list);
            pManager.AddPointParameter("LeftElbow", "LeftElbow", "LeftElbow", GH_ParamAccess.list);
            pManager.AddPointParameter("RightElbow", "RightElbow", "RightElbow", GH_ParamAccess.list);
            pManager.AddPointParameter("LeftWrist", "LeftWrist", "LeftWrist", GH_ParamAccess.list);
            pManager.AddPointParameter("RightWrist", "RightWrist", "RightWrist", GH_ParamAccess.list);
            pManager.AddPointParameter("LeftHip", "LeftHip", "LeftHip", GH_ParamAccess.list);
            pManager.AddPointParameter("RightHip", "RightHip", "RightHip", GH_ParamAccess.list);
            pManager.AddPointParameter("LeftKnee", "LeftKnee", "LeftKnee", GH_ParamAccess.list);
            pManager.AddPointParameter("RightKnee", "RightKnee", "RightKnee", GH_ParamAccess.list);
            pManager.AddPointParameter("LeftAnkle", "LeftAnkle", "LeftAnkle", GH_ParamAccess.list);
            pManager.AddPointParameter("RightAnkle", "RightAnkle", "RightAnkle", GH_ParamAccess.list);
            pManager.AddPointParameter("LeftBigToe", "LeftBigToe", "LeftBigToe", GH_ParamAccess.list);
            pManager.AddPointParameter("RightBigToe", "RightBigToe", "RightBigToe", GH_ParamAccess.list);
            pManager.AddPointParameter("LeftSmallToe", "LeftSmallToe", "LeftSmallToe", GH_ParamAccess.list);
            pManager.AddPointParameter("RightSmallToe", "RightSmallToe", "RightSmallToe", GH_ParamAccess.list);
            pManager.AddPointParameter("LeftHeel", "LeftHeel", "LeftHeel", GH_ParamAccess.list);
            pManager.AddPointParameter("RightHeel", "RightHeel", "RightHeel", GH_ParamAccess.list);
            pManager.AddPointParameter("LeftHandThumb4", "LeftHandThumb4", "LeftHandThumb4", GH_ParamAccess.list);
            pManager.AddPointParameter("RightHandThumb4", "RightHandThumb4", "RightHandThumb4", GH_ParamAccess.list);
            pManager.AddPointParameter("LeftHandIndex1", "LeftHandIndex1", "LeftHandIndex1", GH_ParamAccess.list);
            pManager.AddPointParameter("RightHandIndex1", "RightHandIndex1", "RightHandIndex1", GH_ParamAccess.list);
            pManager.AddPointParameter("LeftHandMiddle4", "LeftHandMiddle4", "LeftHandMiddle4", GH_ParamAccess.list);
            pManager.AddPointParameter("RightHandMiddle4", "RightHandMiddle4", "RightHandMiddle4", GH_ParamAccess.list);
            pManager.AddPointParameter("LeftHandPinky1", "LeftHandPinky1", "LeftHandPinky1", GH_ParamAccess.list);
            pManager.AddPointParameter("RightHandPinky1", "RightHandPinky1", "RightHandPinky1", GH_ParamAccess.list);
        }

        /// <summary>
        /// This is the method that actually does the work. 
        /// </summary>
        /// <param name="DA">The DA object is used to retrieve from inputs and store in outputs.</param>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<GH_String> keypointsTree;

            // When no input is available the solve ends early and every output stays empty.
            if (!DA.GetDataTree(0, out keypointsTree))
            {
                return;
            }

            // initialize a Dictionary to store the keypoints with different names
            Dictionary<string, List<Point3d>> keypointsDict = new Dictionary<string, List<Point3d>>();

            // Flag that indicates whether any path had the expected keypoint count.
            bool hasValidPath = false;

            // define the list of keypoints names
            List<string> keypointNames_detail = new List<string> { "Pelvis", "Spine1", "Spine2", "Spine3", "Neck", "Nose", "LeftEye", "RightEye", "LeftEar", "RightEar", "LeftClavicle", "RightClavicle", "LeftShoulder", "RightShoulder", "LeftElbow", "RightElbow", "LeftWrist", "RightWrist", "LeftHip", "RightHip", "LeftKnee", "RightKnee", "LeftAnkle", "RightAnkle", "LeftBigToe", "RightBigToe", "LeftSmallToe", "RightSmallToe", "LeftHeel", "RightHeel", "LeftHandThumb4", "RightHandThumb4", "LeftHandIndex1", "RightHandIndex1", "LeftHandMiddle4", "RightHandMiddle4", "LeftHandPinky1", "RightHandPinky1" };

            // create sublists under different branches
            foreach (string keypointName in keypointNames_detail)
            {
                // Every joint gets a list before parsing, so each indexed output is always set.
                keypointsDict[keypointName] = new List<Point3d>();
            }

            // Parsing the keypoints text into keypoints data.
            foreach (GH_Path path in keypointsTree.Paths)
            {
                // Strings extracted from the data tree
                List<string> keypoints = keypointsTree[path].Cast<GH_String>().Select(kp => kp.Value).ToList();

                // Only exactly 38 strings are accepted, because position i maps to
                // keypointNames_detail[i]. Any other count skips the branch.
                if (keypoints.Count != 38)
                {
                    continue;
                }

                // This is set for a matching count even if every string then fails to parse, and
                // in that case no error appears.
                hasValidPath = true;

                for (int i = 0; i < keypoints.Count; i++)
                {
                    // Strings that fail to parse are dropped, so joint lists may differ in length
                    // and lose their alignment across branches.
                    Point3d? point = ParsePoint3d(keypoints[i]);
                    if (point != null)
                    {
                        keypointsDict[keypointNames_detail[i]].Add(point.Value);
                    }
                }
            }

            // If no path has exactly 38 keypoints, report an error.
            if (!hasValidPath)
            {
                // This is raised only when no branch had 38 strings. The return leaves all outputs
                // unset.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "所有分支的关键点数量都不是 38。请检查输入数据，按照关键点数量选择适配的 KeypointsParser 电池。");
                return;
            }

            // Maping the keypoints into outputs
            for (int j = 0; j < keypointNames_detail.Count; j++)
            {
                // Output j receives the list for name j, which relies on the registration order in
                // RegisterOutputParams.
                DA.SetDataList(j, keypointsDict[keypointNames_detail[j]]);
            }
        }

        /// <summary>
        /// Converts one coordinate string to a point, or returns null. For example, "{3 4 5}" gives
        /// (3, 4, 5), while "{3 4}" gives null.
        /// </summary>
        private Point3d? ParsePoint3d(string s)
        {
            // Null, empty and whitespace-only input return null before any string method is called
            // on it.
            if (string.IsNullOrWhiteSpace(s))
            {
                return null;
            }

            // delete the heading and tailing spaces
            s = s.Trim();

            // check and delete the heading and tailing curly brackets
            if (s.StartsWith("{") && s.EndsWith("}"))
            {
                // Braces are removed only as a matching pair. "{}" produces no tokens and returns
                // null.
                s = s.Substring(1, s.Length - 2).Trim();
            }

            // split the string according to the space and comma
            string[] coords = s.Replace(",", " ").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            // verify the count of the coords array is exactly 3
            if (coords.Length != 3)
            {
                // Exactly three values are required. Commas always act as separators, so a decimal
                // comma yields an extra token and is rejected here.
                return null;
            }

            // Try to convert the resolved keypoint values to Point3d.
            double x, y, z;
            // This reads dot decimals whatever the machine's culture, and all three coordinates must
            // parse.
            if (double.TryParse(coords[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x) &&
                double.TryParse(coords[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y) &&
                double.TryParse(coords[2], NumberStyles.Float, CultureInfo.InvariantCulture, out z))
            {
                return new Point3d(x, y, z);
            }

            return null;
        }

        /// <summary>
        /// Gets the unique ID for this component.
        /// </summary>
        public override System.Guid ComponentGuid
        {
            // Grasshopper matches saved instances by this GUID, so it must stay fixed and distinct
            // from the other parsers.
            get { return new Guid("e8875b2a-c92e-4ab1-8d2e-b66593026d9a"); }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.secondary; }
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.KP38;
    }
}
