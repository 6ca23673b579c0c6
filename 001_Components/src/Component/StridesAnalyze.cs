/*
 * Reads a recorded pose CSV and splits the walk into strides. The header tells apart two layouts:
 * per-joint x/y/z columns, or a Body column holding JSON keypoints. For the joint layout, foot
 * heights and shoulder-based orientations are parsed here and Utils2.CalculateStrides does the
 * segmenting. For the JSON layout, Utils2.CalculateStrides2 returns everything through out
 * parameters. Both paths then build a line skeleton for every frame, coloured by stride, into
 * fields that survive the solve so DrawViewportWires can draw them. The preview fields are reset
 * at the start of each solve.
 */
using Components.GHData;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Newtonsoft.Json.Linq;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Windows.Forms;

namespace Components.Component
{
    public class StridesAnalyze : GH_Component
    {
        private string cachedFilePath;
        private List<string[]> cachedLines;
        /// <summary>
        /// Holds one colour per line in poseLinesStructure, in the same append order; the drawing
        /// code pairs them through a single running counter.
        /// </summary>
        private List<Color> poseLineColors = new List<Color>();
        /// <summary>
        /// Has one branch per drawn frame, with the branch index equal to the CSV row minus one.
        /// </summary>
        private GH_Structure<GH_Line> poseLinesStructure = new GH_Structure<GH_Line>();
        /// <summary>
        /// Holds the lines of the frame chosen by FrameIndex, which the preview draws in red over
        /// everything else.
        /// </summary>
        private List<GH_Line> singleFrameLines = new List<GH_Line>();

        public StridesAnalyze()
          : base("StridesAnalyze", "Analyze", "分析记录的人体位姿数据", "BodyAnalytics", "Processing")
        {
        }
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("FilePath", "Path", "CSV文件路径", GH_ParamAccess.item);
            // Has no default, so the solve stops until a threshold is connected.
            pManager.AddNumberParameter("ZThreshold", "ZT", "判断脚落地的高度阈值（建议使用Galapagos进行优化）", GH_ParamAccess.item);
            pManager.AddIntegerParameter("FrameIndex", "FI", "用于获取具体某一帧的索引序号（可选）", GH_ParamAccess.item, 0);
            // Not read by SolveInstance; DrawViewportWires reads it straight from the parameter's
            // volatile data.
            pManager.AddIntegerParameter("FrameInterval", "FIv", "抽帧显示的帧数间隔", GH_ParamAccess.item, 1);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Status", "S", "分析状态", GH_ParamAccess.item);
            pManager.AddIntegerParameter("Strides", "ST", "分割的步数", GH_ParamAccess.item);
            pManager.AddTextParameter("StrideIndices", "SI", "每步的序号", GH_ParamAccess.tree);
            pManager.AddNumberParameter("LeftZ", "LZ", "左脚高度变化", GH_ParamAccess.list);
            pManager.AddNumberParameter("RightZ", "RZ", "右脚高度变化", GH_ParamAccess.list);
            pManager.AddGeometryParameter("PoseLines", "PL", "身体数据的线段模型", GH_ParamAccess.tree);
            pManager.AddTextParameter("DoubleSupportFrames", "DSF", "双支撑帧的序号", GH_ParamAccess.tree);
            pManager.AddGeometryParameter("SingleFrameLines", "SFL", "根据索引序号显示的单帧线段模型", GH_ParamAccess.list);
            pManager.AddVectorParameter("Orientations", "O", "每帧的方向向量", GH_ParamAccess.list);
            pManager.AddPointParameter("StrideFootPoints", "SFP", "每步的三个落脚点", GH_ParamAccess.tree);
            pManager.AddVectorParameter("StrideOrientations", "SO", "每步完成时的身体朝向向量", GH_ParamAccess.list);
        }



        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string filePath = string.Empty;
            double zThreshold = 0;
            int frameIndex = 0;

            // FrameIndex has a default, so only a missing path or threshold stops the solve here.
            if (!DA.GetData(0, ref filePath)) return;
            if (!DA.GetData(1, ref zThreshold)) return;
            if (!DA.GetData(2, ref frameIndex)) return;

            // 清除之前创建的曲线
            poseLineColors.Clear();
            // The tree is replaced and the other two lists are cleared before the file is read, so
            // a failed or changed file leaves nothing stale for the preview to draw.
            poseLinesStructure = new GH_Structure<GH_Line>();
            singleFrameLines.Clear();

            // Row 0 is the header and each later row is one frame, already split into fields.
            var lines = Utils2.ReadCsv(filePath);
            // Only the status is set; the preview stays empty because it was cleared above.
            if (lines.Count == 0)
            {
                DA.SetData(0, "文件为空");
                return;
            }

            // 解析表头
            var headers = lines[0];
            bool isValidFile = false;
            bool isNoitomDataFile = false;
            bool isNokovDataFile = false;
            // 检查是否为Noitom文件
            string headerLine = string.Join(",", headers);
            // The fields are joined back with commas and matched by prefix, so extra trailing
            // columns are still accepted.
            if (headerLine.StartsWith("frame_id,Hip_x,Hip_y,Hip_z,RHip_x,RHip_y,RHip_z,RKnee_x,RKnee_y,RKnee_z,RFoot_x,RFoot_y,RFoot_z,LHip_x,LHip_y,LHip_z,LKnee_x,LKnee_y,LKnee_z,LFoot_x,LFoot_y,LFoot_z,Spine_x,Spine_y,Spine_z,Thorax_x,Thorax_y,Thorax_z,Neck_x,Neck_y,Neck_z,Head_x,Head_y,Head_z,LShoulder_x,LShoulder_y,LShoulder_z,LElbow_x,LElbow_y,LElbow_z,LWrist_x,LWrist_y,LWrist_z,RShoulder_x,RShoulder_y,RShoulder_z,RElbow_x,RElbow_y,RElbow_z,RWrist_x,RWrist_y,RWrist_z"))
            {
                isValidFile = true;
                isNoitomDataFile = true;
            }
            else if (headerLine.StartsWith("Timestamp,Body,RCS,PyMessage,GhMessage"))
            {
                isValidFile = true;
                isNokovDataFile = true;
            }

            if (!isValidFile)
            {
                DA.SetData(0, "不支持的CSV文件");
                return;
            }

            // 存储每帧的左右脚z值
            List<double> allLeftZ = new List<double>();
            List<double> allRightZ = new List<double>();

            GH_Structure<GH_Integer> strideIndicesStructure = new GH_Structure<GH_Integer>();
            List<int> footStrikeFrames = new List<int>();
            GH_Structure<GH_Integer> doubleSupportFramesStructure = new GH_Structure<GH_Integer>();
            //存储每帧的方向向量
            List<Vector3d> allOrientations = new List<Vector3d>();
            GH_Structure<GH_Point> strideFootPointsStructure = new GH_Structure<GH_Point>();
            List<Vector3d> strideOrientations = new List<Vector3d>();

            if (isNoitomDataFile)
            {
                // Columns are found by name, although the keypoint loop below reads coordinates by
                // fixed position.
                int lfootIndex = Array.IndexOf(headers, "LFoot_z");
                int rfootIndex = Array.IndexOf(headers, "RFoot_z");
                int lshoulderXIndex = Array.IndexOf(headers, "LShoulder_x");
                int lshoulderYIndex = Array.IndexOf(headers, "LShoulder_y");
                int lshoulderZIndex = Array.IndexOf(headers, "LShoulder_z");
                int rshoulderXIndex = Array.IndexOf(headers, "RShoulder_x");
                int rshoulderYIndex = Array.IndexOf(headers, "RShoulder_y");
                int rshoulderZIndex = Array.IndexOf(headers, "RShoulder_z");
                if (lfootIndex == -1 || rfootIndex == -1 || lshoulderXIndex == -1 || lshoulderYIndex == -1 || lshoulderZIndex == -1 || rshoulderXIndex == -1 || rshoulderYIndex == -1 || rshoulderZIndex == -1)
                {
                    DA.SetData(0, "不支持的CSV文件");
                    return;
                }
                // Row i feeds element i−1 of each list. The invariant culture expects a decimal
                // point, and a cell that is not a number throws instead of being skipped.
                for (int i = 1; i < lines.Count; i++)
                {
                    string[] fields = lines[i];
                    allLeftZ.Add(double.Parse(fields[lfootIndex], CultureInfo.InvariantCulture));
                    allRightZ.Add(double.Parse(fields[rfootIndex], CultureInfo.InvariantCulture));
                    Vector3d lshoulder = new Vector3d(
                        double.Parse(fields[lshoulderXIndex], CultureInfo.InvariantCulture),
                        double.Parse(fields[lshoulderYIndex], CultureInfo.InvariantCulture),
                        double.Parse(fields[lshoulderZIndex], CultureInfo.InvariantCulture)
                    );
                    Vector3d rshoulder = new Vector3d(
                        double.Parse(fields[rshoulderXIndex], CultureInfo.InvariantCulture),
                        double.Parse(fields[rshoulderYIndex], CultureInfo.InvariantCulture),
                        double.Parse(fields[rshoulderZIndex], CultureInfo.InvariantCulture)
                    );
                    // The facing direction of each frame is derived from the left and right
                    // shoulder positions alone.
                    Vector3d orientation = Utils2.CalculateOrientation(lshoulder, rshoulder);
                    allOrientations.Add(orientation);
                }

                // Fills the structures passed in. The stride indices are later compared with the
                // CSV row number i to colour each frame.
                int strides = Utils2.CalculateStrides(allLeftZ, allRightZ, zThreshold, strideIndicesStructure, footStrikeFrames, doubleSupportFramesStructure, strideFootPointsStructure, strideOrientations, lines, headers);

                for (int i = 1; i < lines.Count; i++)
                {
                    string[] fields = lines[i];
                    List<Point3d> pointsList = new List<Point3d>();
                    
                    // 提取所有关键点的三维坐标
                    for (int j = 0; j < Utils2.Keypoints.Count; j++) // Noitom模型有17个关键点
                    {
                        // Keypoint j reads columns 3j+1 to 3j+3, since column 0 is frame_id: j=0
                        // gives Hip at 1–3, and j=3 gives RFoot at 10–12.
                        if (double.TryParse(fields[3 * j + 1], NumberStyles.Float, CultureInfo.InvariantCulture, out double x) &&
                            double.TryParse(fields[3 * j + 2], NumberStyles.Float, CultureInfo.InvariantCulture, out double y) &&
                            double.TryParse(fields[3 * j + 3], NumberStyles.Float, CultureInfo.InvariantCulture, out double z))
                        {
                            pointsList.Add(new Point3d(x, y, z));
                        }
                        else
                        {
                            // Returns mid-file with only the status set; lines already appended
                            // for earlier rows stay in the preview fields.
                            DA.SetData(0, "CSV文件中缺少必要的列");
                            return;
                        }
                    }

                    // 根据当前帧属于哪个步态设置颜色
                    int strideIndex = -1;
                    // The first stride branch that lists this row wins, and a row in no stride is
                    // drawn gray.
                    for (int j = 0; j < strideIndicesStructure.Branches.Count; j++)
                    {
                        if (strideIndicesStructure.Branches[j].Any(g => g.Value == i))
                        {
                            strideIndex = j;
                            break;
                        }
                    }
                    // The palette wraps around: with n colours, stride j gets entry j % n, so
                    // stride n reuses the first colour.
                    Color lineColor = strideIndex >= 0 ? Utils2.Palette[strideIndex % Utils2.Palette.Length] : Color.Gray;

                    // The connection set is chosen by the keypoint count in Utils2, the same count
                    // parsed here. Any index it contains must stay below 17.
                    var connections = Utils2.Connections[Utils2.Keypoints.Count];
                    // Each connection is a chain of keypoint indices, and a chain of k indices
                    // gives k−1 segments. For example, [a,b,c] gives a–b and b–c.
                    for (int c = 0; c < connections.Length; c++)
                    {
                        for (int j = 0; j < connections[c].Length - 1; j++)
                        {
                            Line segment = new Line(pointsList[connections[c][j]], pointsList[connections[c][j + 1]]);
                            // Row 1 becomes branch 0, which lines up branch numbers with the
                            // zero-based FrameIndex.
                            GH_Path path = new GH_Path(i - 1);
                            poseLinesStructure.Append(new GH_Line(segment), path);
                            poseLineColors.Add(lineColor); // 添加对应颜色

                            if (i == frameIndex + 1) // 假设frameIndex从0开始
                            {
                                // An out-of-range FrameIndex matches no row, so SingleFrameLines
                                // stays empty.
                                singleFrameLines.Add(new GH_Line(segment));
                            }
                        }
                    }
                }

                // Output indices follow the order in RegisterOutputParams.
                DA.SetData(0, "分析完成");
                DA.SetData(1, strides);
                DA.SetDataTree(2, strideIndicesStructure);
                DA.SetDataList(3, allLeftZ);
                DA.SetDataList(4, allRightZ);
                DA.SetDataTree(5, poseLinesStructure);
                DA.SetDataTree(6, doubleSupportFramesStructure);
                DA.SetDataList(7, singleFrameLines);
                DA.SetDataList(8, allOrientations);
                DA.SetDataTree(9, strideFootPointsStructure);
                DA.SetDataList(10, strideOrientations);
            }
            if (isNokovDataFile)
            {
                // Each cell in this column holds a JSON array of bodies, parsed below.
                int bodyIndex = Array.IndexOf(headers, "Body");
                if (bodyIndex == -1)
                {
                    DA.SetData(0, "CSV文件中缺少Body列");
                    return;
                }
                int[][] connection;
                Dictionary<int, List<JObject>> keypointsCache = new Dictionary<int, List<JObject>>();
                // The out parameters replace the lists created above, and also supply the
                // connection chains and a per-row keypoint cache.
                int strides = Utils2.CalculateStrides2(lines, bodyIndex, zThreshold, out strideIndicesStructure, footStrikeFrames, out doubleSupportFramesStructure, out strideFootPointsStructure, out strideOrientations, out connection, out allLeftZ, out allRightZ, out allOrientations, out keypointsCache, 1);
                // 生成线条结构
                for (int i = 1; i < lines.Count; i++)
                {
                    // Colours are picked the same way as in the joint-column branch: first
                    // matching stride, else gray.
                    int strideIndex = -1;
                    for (int j = 0; j < strideIndicesStructure.Branches.Count; j++)
                    {
                        if (strideIndicesStructure.Branches[j].Any(g => g.Value == i))
                        {
                            strideIndex = j;
                            break;
                        }
                    }
                    Color lineColor = strideIndex >= 0 ? Utils2.Palette[strideIndex % Utils2.Palette.Length] : Color.Gray;
                    for (int c = 0; c < connection.Length; c++)
                    {
                        string[] fields = lines[i];
                        // Rows with an empty or "[]" body add no branch, so the branch paths can
                        // skip numbers.
                        if (string.IsNullOrWhiteSpace(fields[bodyIndex]) || fields[bodyIndex] == "[]") continue;
                        // The cache is keyed by CSV row, so each row's JSON is parsed at most once
                        // across all connections.
                        if (!keypointsCache.TryGetValue(i, out var keypointsList))
                        {
                            var json = JArray.Parse(fields[bodyIndex]);
                            // Only the first body in the array is used.
                            var body = json[0];
                            var keypoints = body["Keypoints"];
                            keypointsList = keypoints.ToObject<List<JObject>>();
                            keypointsCache[i] = keypointsList;
                        }
                        var pointsList = (from kp in keypointsList
                                          select new Point3d(
                                              kp["X"].ToObject<double>(),
                                              kp["Y"].ToObject<double>(),
                                              kp["Z"].ToObject<double>()
                                          )).ToList();
                        for (int j = 0; j < connection[c].Length - 1; j++)
                        {
                            // Connection indices refer to positions in that body's Keypoints list.
                            Line segment = new Line(pointsList[connection[c][j]], pointsList[connection[c][j + 1]]);
                            GH_Path path = new GH_Path(i - 1);
                            poseLinesStructure.Append(new GH_Line(segment), path);
                            poseLineColors.Add(lineColor); // 添加对应颜色
                            if (i == frameIndex + 1) // 假设frameIndex从0开始
                            {
                                singleFrameLines.Add(new GH_Line(segment));
                            }
                        }
                    }
                }
                DA.SetData(0, "分析完成");
                DA.SetData(1, strides);
                DA.SetDataTree(2, strideIndicesStructure);
                DA.SetDataList(3, allLeftZ);
                DA.SetDataList(4, allRightZ);
                DA.SetDataTree(5, poseLinesStructure);
                DA.SetDataTree(6, doubleSupportFramesStructure);
                DA.SetDataList(7, singleFrameLines);
                DA.SetDataList(8, allOrientations);
                DA.SetDataTree(9, strideFootPointsStructure);
                DA.SetDataList(10, strideOrientations);
            }
        }
        /// <summary>
        /// Draws every interval-th frame of the stored skeletons plus the selected frame. Reads
        /// FrameInterval from the first item of branch 0, clamped to at least 1.
        /// </summary>
        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            // 获取抽帧间隔参数（第4个输入，索引3）
            int interval = 1;
            // Needs a connected source; otherwise the interval stays 1 and every frame is drawn.
            if (Params.Input[3].SourceCount > 0 && Params.Input[3].VolatileDataCount > 0)
            {
                var intervals = Params.Input[3].VolatileData.get_Branch(0);
                if (intervals.Count > 0 && intervals[0] is GH_Integer ghInterval)
                    interval = Math.Max(1, ghInterval.Value);
            }

            // 绘制主线段（按抽帧间隔）
            int colorIndex = 0;
            // With interval 3, branches 0, 3, 6 and so on are drawn. Skipped branches still
            // advance colorIndex by their line count so colours stay aligned.
            foreach (var path in poseLinesStructure.Paths)
            {
                // 只绘制每隔interval帧的线
                if ((path.Indices[0] % interval) != 0)
                {
                    // 跳过该帧的所有线
                    colorIndex += poseLinesStructure.get_Branch(path).Count;
                    continue;
                }
                foreach (var item in poseLinesStructure.get_Branch(path))
                {
                    // Stops a branch if there are fewer colours than lines.
                    if (colorIndex >= poseLineColors.Count) break;
                    if (item is GH_Line ghLine)
                    {
                        var color = poseLineColors[colorIndex];
                        args.Display.DrawLine(ghLine.Value, color, 2);
                    }
                    colorIndex++;
                }
            }

            // 绘制单帧线段（红色）
            foreach (var ghLine in singleFrameLines)
            {
                // The selected frame is drawn whatever the interval, so it shows even on a skipped
                // frame.
                var line = ghLine.Value;
                args.Display.DrawLine(line, Color.Red, 2);
            }
        }
        /// <summary>
        /// Left empty, so the component draws no mesh preview.
        /// </summary>
        public override void DrawViewportMeshes(IGH_PreviewArgs args)
        {
        }

        public override bool IsPreviewCapable => true;

        protected override Bitmap Icon => Properties.Resources.strideana;

        public override GH_Exposure Exposure => GH_Exposure.primary;

        public override Guid ComponentGuid
        {
            get { return new Guid("D1A1B2C3-D4E5-6789-ABCD-EF0123456789"); }
        }
    }
}
