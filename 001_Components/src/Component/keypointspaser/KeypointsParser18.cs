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
    /// Grasshopper component that reads a text tree in which each branch holds 18 coordinate
    /// strings and outputs one point list per joint. Branches with any other count are ignored.
    /// </summary>
    public class KeypointsParser18 : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the KeypointsParser18 class.
        /// </summary>
        public KeypointsParser18()
          : base("KeypointsParser18", "KP18", "解析18个关键点数据", Constants.CATEGORY_NAME, Constants.SUBCATEGORY_NAME_PROCESSING)
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Tree access lets every branch be read in one solve, so each output list gathers one
            // point per valid branch, in the order the paths are listed.
            pManager.AddTextParameter("FileKeypoints", "KP", "来自文件的关键点数据的树形结构", GH_ParamAccess.tree);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Mapping the keypoints into Point output params.
            pManager.AddPointParameter("Nose", "Nose", "Nose", GH_ParamAccess.list);
            // Outputs are written back by name in SolveInstance, so each name registered here must
            // match the one in keypointNames exactly.
            pManager.AddPointParameter("Neck", "Neck", "Neck", GH_ParamAccess.list);
            pManager.AddPointParameter("RightShoulder", "RightShoulder", "RightShoulder", GH_ParamAccess.list);
            pManager.AddPointParameter("RightElbow", "RightElbow", "RightElbow", GH_ParamAccess.list);
            pManager.AddPointParameter("RightWrist", "RightWrist", "RightWrist", GH_ParamAccess.list);
            pManager.AddPointParameter("LeftShoulder", "LeftShoulder", "LeftShoulder", GH_ParamAccess.list);
            pManager.AddPointParameter("LeftElbow", "LeftElbow", "LeftElbow", GH_ParamAccess.list);
            pManager.AddPointParameter("LeftWrist", "LeftWrist", "LeftWrist", GH_ParamAccess.list);
            pManager.AddPointParameter("RightHip", "RightHip", "RightHip", GH_ParamAccess.list);
            pManager.AddPointParameter("RightKnee", "RightKnee", "RightKnee", GH_ParamAccess.list);
            pManager.AddPointParameter("RightAnkle", "RightAnkle", "RightAnkle", GH_ParamAccess.list);
            pManager.AddPointParameter("LeftHip", "LeftHip", "LeftHip", GH_ParamAccess.list);
            pManager.AddPointParameter("LeftKnee", "LeftKnee", "LeftKnee", GH_ParamAccess.list);
            pManager.AddPointParameter("LeftAnkle", "LeftAnkle", "LeftAnkle", GH_ParamAccess.list);
            pManager.AddPointParameter("RightEye", "RightEye", "RightEye", GH_ParamAccess.list);
            pManager.AddPointParameter("LeftEye", "LeftEye", "LeftEye", GH_ParamAccess.list);
            pManager.AddPointParameter("RightEar", "RightEar", "RightEar", GH_ParamAccess.list);
            pManager.AddPointParameter("LeftEar", "LeftEar", "LeftEar", GH_ParamAccess.list);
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

            // define the list of keypoints names
            List<string> keypointNames = new List<string> { "Nose", "Neck", "RightShoulder", "RightElbow", "RightWrist", "LeftShoulder", "LeftElbow", "LeftWrist", "RightHip", "RightKnee", "RightAnkle", "LeftHip", "LeftKnee", "LeftAnkle", "RightEye", "LeftEye", "RightEar", "LeftEar" };

            // create sublists under different branches
            foreach (string keypointName in keypointNames)
            {
                // Every joint gets a list up front, so each output is set (perhaps empty) and the
                // lookup by keypointNames[i] below cannot miss.
                keypointsDict[keypointName] = new List<Point3d>();
            }

            // set the flag
            bool isOk = false;

            // Parsing the keypoints text into keypoints data.
            foreach (GH_Path path in keypointsTree.Paths)
            {
                // Strings extracted from the data tree
                List<string> keypoints = keypointsTree[path].Cast<GH_String>().Select(kp => kp.Value).ToList();

                // Only an exact count of 18 is accepted, because string i is mapped to
                // keypointNames[i]. A branch of 17 or 19 strings is skipped whole, and no partial
                // mapping is attempted.
                if (keypoints.Count != 18)
                {
                    continue;
                }

                // The flag is set as soon as the count matches, even if none of the 18 strings
                // parse. In that case no error is raised and the outputs are empty.
                isOk = true;

                for (int i = 0; i < keypoints.Count; i++)
                {
                    // A string that fails to parse is dropped rather than stored as a placeholder.
                    // When some branches lose a joint, that joint's list becomes shorter than the
                    // others, and its index i no longer lines up with the same branch in other
                    // lists.
                    Point3d? point = ParsePoint3d(keypoints[i]);
                    if (point != null)
                    {
                        keypointsDict[keypointNames[i]].Add(point.Value);
                    }
                }
            }

            // If no path has exactly 18 keypoints, report an error.
            if (!isOk)
            {
                // The message is raised only when no branch had 18 strings. The early return
                // leaves all outputs unset.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "所有分支的关键点数量都不是 18。请检查输入数据，按照关键点数量选择适配的 KeypointsParser 电池。");
                return;
            }

            // Maping the keypoints into outputs
            foreach (string pointName in keypointsDict.Keys)
            {
                // Outputs are addressed by name, so the order of this loop does not matter; only
                // the names have to match the registered parameters.
                DA.SetDataList(pointName, keypointsDict[pointName]);
            }
        }

        /// <summary>
        /// Parses one coordinate string into a point, or returns null for empty, malformed or
        /// non-numeric input. For example, "{1.5, 2, -3}" loses its braces to become "1.5  2  -3",
        /// which splits into three tokens and gives (1.5, 2, -3).
        /// </summary>
        private Point3d? ParsePoint3d(string s)
        {
            // Null, empty and whitespace-only strings all return null here, which also keeps Trim
            // and Substring off a null reference.
            if (string.IsNullOrWhiteSpace(s))
            {
                return null;
            }

            // delete the heading and tailing spaces
            s = s.Trim();

            // check and delete the heading and tailing curly brackets
            if (s.StartsWith("{") && s.EndsWith("}"))
            {
                // Braces are removed only when both are present. "{}" becomes an empty string,
                // yields zero tokens and returns null.
                s = s.Substring(1, s.Length - 2).Trim();
            }

            // split the string according to the space and comma
            string[] coords = s.Replace(",", " ").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            // verify the count of the coords array is exactly 3
            if (coords.Length != 3)
            {
                // Two or four values are rejected rather than padded or truncated. Because commas
                // are always turned into separators, a decimal comma such as "1,5" adds a token
                // and fails here.
                return null;
            }

            // Try to convert the resolved keypoint values to Point3d.
            double x, y, z;
            // Numbers are read with dot decimals whatever the machine's culture. All three
            // coordinates must parse, or no point is returned.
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
            // Grasshopper identifies saved instances by this GUID, so it must stay unique and
            // unchanged for existing definitions to load.
            get { return new Guid("6547990b-f656-4f50-9447-82701302f4a3"); }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.secondary; }
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.KP18;
    }
}
