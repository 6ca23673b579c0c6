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
    /// Same pipeline as the 18-point parser, but each branch must hold exactly 34 coordinate
    /// strings mapped onto the joint names below.
    /// </summary>
    public class KeypointsParser34 : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the KeypointsParser34 class.
        /// </summary>
        public KeypointsParser34()
          : base("KeypointsParser34", "KP34", "解析34个关键点数据", Constants.CATEGORY_NAME, Constants.SUBCATEGORY_NAME_PROCESSING)
        {
        }

        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Tree access lets every branch be read in one solve. Each output list collects one
            // point per valid branch, in path order.
            pManager.AddTextParameter("FileKeypoints", "KP", "来自文件的关键点数据的树形结构", GH_ParamAccess.tree);
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // Mapping the keypoints into Point output params.
            pManager.AddPointParameter("Pelvis", "Pelvis", "Pelvis", GH_ParamAccess.list);
            // SolveInstance sets outputs by name, so these names must match the entries in
            // keypointNames character for character.
            pManager.AddPointParameter("NavalSpine", "NavalSpine", "NavalSpine", GH_ParamAccess.list);
            pManager.AddPointParameter("ChestSpine", "ChestSpine", "ChestSpine", GH_ParamAccess.list);
            pManager.AddPointParameter("Neck", "Neck", "Neck", GH_ParamAccess.list);
            pManager.AddPointParameter("LeftClavicle", "LeftClavicle", "LeftClavicle", GH_ParamAccess.list);
            pManager.AddPointParameter("LeftShoulder", "LeftShoulder", "LeftShoulder", GH_ParamAccess.list);
            pManager.AddPointParameter("LeftElbow", "LeftElbow", "LeftElbow", GH_ParamAccess.list);
            pManager.AddPointParameter("LeftWrist", "LeftWrist", "LeftWrist", GH_ParamAccess.list);
            pManager.AddPointParameter("LeftHand", "LeftHand", "LeftHand", GH_ParamAccess.list);
            pManager.AddPointParameter("LeftHandTip", "LeftHandTip", "LeftHandTip", GH_ParamAccess.list);
            pManager.AddPointParameter("LeftThumb", "LeftThumb", "LeftThumb", GH_ParamAccess.list);
            pManager.AddPointParameter("RightClavicle", "RightClavicle", "RightClavicle", GH_ParamAccess.list);
            pManager.AddPointParameter("RightShoulder", "RightShoulder", "RightShoulder", GH_ParamAccess.list);
            pManager.AddPointParameter("RightElbow", "RightElbow", "RightElbow", GH_ParamAccess.list);
            pManager.AddPointParameter("RightWrist", "RightWrist", "RightWrist", GH_ParamAccess.list);
            pManager.AddPointParameter("RightHand", "RightHand", "RightHand", GH_ParamAccess.list);
            pManager.AddPointParameter("RightHandTip", "RightHandTip", "RightHandTip", GH_ParamAccess.list);
            pManager.AddPointParameter("RightThumb", "RightThumb", "RightThumb", GH_ParamAccess.list);
            pManager.AddPointParameter("LeftHip", "LeftHip", "LeftHip", GH_ParamAccess.list);
            pManager.AddPointParameter("LeftKnee", "LeftKnee", "LeftKnee", GH_ParamAccess.list);
            pManager.AddPointParameter("LeftAnkle", "LeftAnkle", "LeftAnkle", GH_ParamAccess.list);
            pManager.AddPointParameter("LeftFoot", "LeftFoot", "LeftFoot", GH_ParamAccess.list);
            pManager.AddPointParameter("RightHip", "RightHip", "RightHip", GH_ParamAccess.list);
            pManager.AddPointParameter("RightKnee", "RightKnee", "RightKnee", GH_ParamAccess.list);
            pManager.AddPointParameter("RightAnkle", "RightAnkle", "RightAnkle", GH_ParamAccess.list);
            pManager.AddPointParameter("RightFoot", "RightFoot", "RightFoot", GH_ParamAccess.list);
            pManager.AddPointParameter("Head", "Head", "Head", GH_ParamAccess.list);
            pManager.AddPointParameter("Nose", "Nose", "Nose", GH_ParamAccess.list);
            pManager.AddPointParameter("LeftEye", "LeftEye", "LeftEye", GH_ParamAccess.list);
            pManager.AddPointParameter("LeftEar", "LeftEar", "LeftEar", GH_ParamAccess.list);
            pManager.AddPointParameter("RightEye", "RightEye", "RightEye", GH_ParamAccess.list);
            pManager.AddPointParameter("RightEar", "RightEar", "RightEar", GH_ParamAccess.list);
            pManager.AddPointParameter("LeftHeel", "LeftHeel", "LeftHeel", GH_ParamAccess.list);
            pManager.AddPointParameter("RightHeel", "RightHeel", "RightHeel", GH_ParamAccess.list);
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
            List<string> keypointNames = new List<string> { "Pelvis", "NavalSpine", "ChestSpine", "Neck", "LeftClavicle", "LeftShoulder", "LeftElbow", "LeftWrist", "LeftHand", "LeftHandTip", "LeftThumb", "RightClavicle", "RightShoulder", "RightElbow", "RightWrist", "RightHand", "RightHandTip", "RightThumb", "LeftHip", "LeftKnee", "LeftAnkle", "LeftFoot", "RightHip", "RightKnee", "RightAnkle", "RightFoot", "Head", "Nose", "LeftEye", "LeftEar", "RightEye", "RightEar", "LeftHeel", "RightHeel" };

            // create sublists under different branches
            foreach (string keypointName in keypointNames)
            {
                // Pre-creating every joint list means each output is always set and the indexed
                // lookup below cannot miss.
                keypointsDict[keypointName] = new List<Point3d>();
            }

            // set the flag
            bool isOk = false;

            // Parsing the keypoints text into keypoints data.
            foreach (GH_Path path in keypointsTree.Paths)
            {
                // Strings extracted from the data tree
                List<string> keypoints = keypointsTree[path].Cast<GH_String>().Select(kp => kp.Value).ToList();

                // The check is for exactly 34 strings, because position i is tied to
                // keypointNames[i]. Shorter or longer branches are skipped entirely.
                if (keypoints.Count != 34)
                {
                    continue;
                }

                // The flag is set once the count matches, whether or not any of the strings parse.
                isOk = true;

                for (int i = 0; i < keypoints.Count; i++)
                {
                    // An unparseable string is dropped, so per-joint lists can differ in length
                    // and stop lining up by branch.
                    Point3d? point = ParsePoint3d(keypoints[i]);
                    if (point != null)
                    {
                        keypointsDict[keypointNames[i]].Add(point.Value);
                    }
                }
            }

            // If no path has exactly 34 keypoints, report an error.
            if (!isOk)
            {
                // This runs only when no branch had 34 strings. Returning here leaves every output
                // unset.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "所有分支的关键点数量都不是 34。请检查输入数据，按照关键点数量选择适配的 KeypointsParser 电池。");
                return;
            }

            // Maping the keypoints into outputs
            foreach (string pointName in keypointsDict.Keys)
            {
                // Outputs are set by name, so this loop's order is irrelevant, but every key must
                // name a registered output.
                DA.SetDataList(pointName, keypointsDict[pointName]);
            }
        }

        /// <summary>
        /// Parses one coordinate string into a point, returning null on empty, malformed or
        /// non-numeric input. For example, "{0, -2.5 7}" gives (0, -2.5, 7), since commas and
        /// spaces both separate values.
        /// </summary>
        private Point3d? ParsePoint3d(string s)
        {
            // Null and whitespace input return null before any string call can act on it.
            if (string.IsNullOrWhiteSpace(s))
            {
                return null;
            }

            // delete the heading and tailing spaces
            s = s.Trim();

            // check and delete the heading and tailing curly brackets
            if (s.StartsWith("{") && s.EndsWith("}"))
            {
                // Braces are stripped only when both ends carry them. "{}" leaves no tokens and
                // returns null.
                s = s.Substring(1, s.Length - 2).Trim();
            }

            // split the string according to the space and comma
            string[] coords = s.Replace(",", " ").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            // verify the count of the coords array is exactly 3
            if (coords.Length != 3)
            {
                // Exactly three tokens are required. A decimal comma splits into an extra token
                // and fails this check.
                return null;
            }

            // Try to convert the resolved keypoint values to Point3d.
            double x, y, z;
            // Numbers are read with dot decimals whatever the machine's culture. All three values
            // must succeed, or null is returned.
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
            // Saved definitions reference this component by its GUID, so the value must never
            // change or be reused.
            get { return new Guid("4a2f7299-a74e-4b74-801c-a9723e397ce9"); }
        }

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.secondary; }
        }

        protected override System.Drawing.Bitmap Icon => Properties.Resources.KP34;
    }
}
