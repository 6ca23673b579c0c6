/*
 * Reads a recorded pose CSV and outputs its body keypoints as a Grasshopper point tree with one
 * branch per data row, plus a status text. SolveInstance checks the file, then matches the header
 * row against two known layouts. A flat layout holds one frame per row as consecutive x, y, z
 * columns. A JSON layout holds a Body column with an array of bodies, each with a Keypoints list.
 * Both layouts fill the same GH_Structure, keyed by row index, which is published only after every
 * row has been read.
 */
using System;
using System.Globalization;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Rhino.Geometry;
using Grasshopper.Kernel.Types;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Collections.Generic;

namespace Components.Component
{
    /// <summary>
    /// Grasshopper component in the BodyAnalytics / Processing tab; it has a single file-path input
    /// and no state kept between solutions.
    /// </summary>
    public class KeypointsExtract : GH_Component
    {
        /// <summary>
        /// Initializes a new instance of the KeypointsExtract class.
        /// </summary>
        public KeypointsExtract()
          : base("KeypointsExtract", "Extract", "提取记录的人体关键点数据", "BodyAnalytics", "Processing")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // Item access, so each solution handles exactly one CSV path.
            pManager.AddTextParameter("FilePath", "Path", "CSV文件路径", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Status", "S", "提取状态", GH_ParamAccess.item);
            // Tree output: branch {n} holds the points of data row n+1, so branch indices line up
            // with frame order in the file.
            pManager.AddPointParameter("FileKeypoints", "KP", "来自文件的关键点数据的树形结构序列", GH_ParamAccess.tree);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string csvPath = string.Empty;
            // Input
            if (!DA.GetData(0, ref csvPath)) { return; }

            // Each early return sets only the status, leaving the KP output empty for that
            // solution.
            if (!File.Exists(csvPath))
            {
                DA.SetData(0, "文件不存在");
                return;
            }

            // Row 0 is treated as the header and every later row as data; an empty list means the
            // file has not even a header.
            var records = Utils2.ReadCsv(csvPath);
            if (records.Count == 0)
            {
                DA.SetData(0, "文件为空");
                return;
            }

            // 检查csv文件是否为两种类型之一
            string[] newHeaders = records[0];
            // The flags pick exactly one parsing branch below; isValidCsv is true only when one of
            // the two header checks matched.
            bool isValidCsv = false;
            bool isOldCsv = false;
            bool isHumanHsiCsv = false;
            // Flat layout: a frame_id column followed by one x, y, z triple per joint.
            string[] expectedHsiHeaders = new string[] {
                        "frame_id", "Hip_x", "Hip_y", "Hip_z", "RHip_x", "RHip_y", "RHip_z", 
                        "RKnee_x", "RKnee_y", "RKnee_z", "RFoot_x", "RFoot_y", "RFoot_z", 
                        "LHip_x", "LHip_y", "LHip_z", "LKnee_x", "LKnee_y", "LKnee_z", 
                        "LFoot_x", "LFoot_y", "LFoot_z", "Spine_x", "Spine_y", "Spine_z", 
                        "Thorax_x", "Thorax_y", "Thorax_z", "Neck_x", "Neck_y", "Neck_z", 
                        "Head_x", "Head_y", "Head_z", "LShoulder_x", "LShoulder_y", "LShoulder_z", 
                        "LElbow_x", "LElbow_y", "LElbow_z", "LWrist_x", "LWrist_y", "LWrist_z", 
                        "RShoulder_x", "RShoulder_y", "RShoulder_z", "RElbow_x", "RElbow_y", "RElbow_z", 
                        "RWrist_x", "RWrist_y", "RWrist_z" };
            // JSON layout: only the Body column is read below; the other columns are ignored here.
            string[] expectedHumanHsiHeaders = new string[] {
                        "Timestamp", "Body", "RCS", "PyMessage", "GhMessage" };
            // 检查HSI样式csv
            if (String.Join(",", newHeaders).StartsWith(String.Join(",", expectedHsiHeaders)))
            {
                // The match joins the header with commas and tests it with StartsWith, so extra
                // columns after the expected ones are still accepted.
                isValidCsv = true;
                isOldCsv = true;
            }
            // 检查HumanHSI样式csv
            else if (String.Join(",", newHeaders).StartsWith(String.Join(",", expectedHumanHsiHeaders)))
            {
                isValidCsv = true;
                isHumanHsiCsv = true;
            }
            // Any other header ends the solution with an unsupported-file status.
            if (!isValidCsv)
            {
                DA.SetData(0, "不支持的CSV文件");
                return;
            }

            // Shared by both branches and assigned to output 1 only at the end, so a failure
            // part-way never publishes a partial tree.
            GH_Structure<GH_Point> seqFileKeypoints = new GH_Structure<GH_Point>();

            if (isOldCsv)
            {
                // Starts at 1 to skip the header row.
                for (int i = 1; i < records.Count; i++)
                {
                    string[] points = records[i];
                    List<Point3d> newPoints = new List<Point3d>();
                    // Column 0 is frame_id, so joint j occupies columns 3j+1 to 3j+3; for example
                    // j = 2 reads columns 7, 8 and 9.
                    for (int j = 0; j < Utils2.Keypoints.Count; j++)
                    {
                        double x, y, z;
                        // The invariant culture makes a dot the decimal separator whatever the
                        // machine's locale. Exponent notation is accepted through
                        // NumberStyles.Float.
                        if (double.TryParse(points[3 * j + 1], NumberStyles.Float, CultureInfo.InvariantCulture, out x) && double.TryParse(points[3 * j + 2], NumberStyles.Float, CultureInfo.InvariantCulture, out y) && double.TryParse(points[3 * j + 3], NumberStyles.Float, CultureInfo.InvariantCulture, out z))
                        {
                            newPoints.Add(new Point3d(x, y, z));
                        }
                        else
                        {
                            // One unparsable coordinate aborts the whole extraction. The message
                            // reports the data-row index and the joint index j.
                            DA.SetData(0, $"CSV中存在无效数据 @ 第{i}行 第{j}点");
                            return;
                        }
                    }

                    // Forcibly serial path(start from 0)
                    GH_Path path = new GH_Path(i - 1);
                    foreach (var point in newPoints)
                    {
                        // Points are appended in joint order, so the position of a point within
                        // its branch identifies the joint.
                        seqFileKeypoints.Append(new GH_Point(point), path);
                    }

                }
            }
            else if (isHumanHsiCsv)
            {
                // Looked up by name rather than by a fixed position.
                int bodyIndex = Array.IndexOf(newHeaders, "Body");
                if (bodyIndex == -1)
                {
                    DA.SetData(0, "CSV文件中缺少Body列");
                    return;
                }

                for (int i = 1; i < records.Count; i++)
                {
                    var row = records[i];
                    // A blank cell or a literal [] means no body was detected in this frame.
                    if (string.IsNullOrWhiteSpace(row[bodyIndex]) || row[bodyIndex] == "[]")
                    {
                        // 创建一个空路径来表示无效的序列
                        GH_Path path = new GH_Path(i - 1);
                        // The branch is still created, empty, so later rows keep their index-based
                        // paths and frame count matches row count.
                        seqFileKeypoints.EnsurePath(path);
                        continue;
                    }

                    try
                    {
                        // An empty JSON array parsed from text such as "[ ]" is handled the same
                        // way as the literal [] above.
                        var bodies = JArray.Parse(row[bodyIndex]);
                        if (bodies.Count == 0)
                        {
                            // 创建一个空路径来表示无效的序列
                            GH_Path path = new GH_Path(i - 1);
                            seqFileKeypoints.EnsurePath(path);
                            continue;
                        }

                        // Only the first body in the array is used. Each keypoint object must
                        // carry numeric X, Y and Z properties; a missing property throws into the
                        // catch below.
                        var keypoints = bodies[0]["Keypoints"].ToObject<List<JObject>>()
                                        .Select(kp => new Point3d(
                                            kp["X"].ToObject<double>(),
                                            kp["Y"].ToObject<double>(),
                                            kp["Z"].ToObject<double>()))
                                        .ToList();

                        // Same row-to-branch mapping as the flat layout: data row i goes to path
                        // {i-1}.
                        GH_Path path2 = new GH_Path(i - 1);
                        foreach (var point in keypoints)
                        {
                            seqFileKeypoints.Append(new GH_Point(point), path2);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any JSON or conversion failure stops the whole run and reports the
                        // data-row index with the exception text.
                        DA.SetData(0, $"解析Body列时出错 @ 第{i}行: {ex.Message}");
                        return;
                    }
                }


            }
            // Reached only when every data row was read without error.
            DA.SetData(0, "提取完成");
            DA.SetDataTree(1, seqFileKeypoints);

        }

        /// <summary>
        /// Gets a value indicating whether this instance of Component supports preview or not.
        /// </summary>
        public override bool IsPreviewCapable => true;
        /// <summary>
        /// Gets the Bitmap Icon of the component.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.exstractKP;
        /// <summary>
        /// Places the component in the second group of its panel section.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.secondary;
        /// <summary>
        /// Gets the unique ID for this component. Do not change this ID after release.
        /// </summary>
        public override Guid ComponentGuid => new Guid("1558FC33-3183-4D3A-813E-063350708637");
    }
}
