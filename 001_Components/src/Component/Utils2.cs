/*
 * Turns recorded body keypoints into gait data for Grasshopper components. ReadCsv loads a CSV
 * into string rows with the header kept as row 0. The static tables hold a colour palette and
 * chains of keypoint indices for several keypoint counts. GetKeypointIndices picks the foot and
 * shoulder positions for a layout, and CalculateOrientation turns two shoulder positions into a
 * horizontal facing vector. CalculateStrides works on precomputed foot heights plus named CSV
 * columns, while CalculateStrides2 parses per-row JSON itself. Both run the same flag-based state
 * machine that splits frames into strides and records double-support runs, appending the results
 * into Grasshopper data trees and lists.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq; 

using Rhino.Geometry;
using Grasshopper.Kernel;
using CsvHelper;
using System.Globalization;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;

namespace Components.Component
{
    public static class Utils2
    {
        /// <summary>
        /// Reads every record with the invariant culture and a comma delimiter in RFC 4180 mode, so
        /// quoted fields may contain commas and line breaks. Each record becomes one string array,
        /// and the whole file is held in memory. A missing file makes the StreamReader constructor
        /// throw.
        /// </summary>
        public static List<string[]> ReadCsv(string filePath)
        {
            List<string[]> data = new List<string[]>();
            var config = new CsvHelper.Configuration.CsvConfiguration(CultureInfo.InvariantCulture)
            {
                HasHeaderRecord = true,
                Mode = CsvMode.RFC4180,
                Delimiter = ","
            };

            using (var reader = new StreamReader(filePath))
            using (var csvReader = new CsvReader(reader, config))
            {
                while (csvReader.Read())
                {
                    List<string> row = new List<string>();

                    // Parser.Count is the field count of the current record, so rows can differ in
                    // length. The header row is returned as the first row.
                    for (int i = 0; i < csvReader.Parser.Count; i++)
                    {
                        row.Add(csvReader.GetField(i));
                    }

                    data.Add(row.ToArray());
                }
            }




            return data;
        }

        /// <summary>
        /// Twelve muted colours; the three-argument FromArgb makes each one fully opaque.
        /// </summary>
        public static readonly System.Drawing.Color[] Palette = new System.Drawing.Color[]
{
    Color.FromArgb(204, 102, 102), // Red (稍低饱和度)
    Color.FromArgb(204, 143, 102), // Orange (降低饱和度和亮度)
    Color.FromArgb(204, 173, 102), // Gold (保持柔和的金色)
    Color.FromArgb(173, 204, 102), // Yellow-Green (浅绿色，降低饱和度)
    Color.FromArgb(122, 163, 102), // Green (降低饱和度)
    Color.FromArgb(102, 143, 102), // Teal (降低饱和度和亮度)
    Color.FromArgb(102, 143, 163), // Blue-Teal (降低饱和度)
    Color.FromArgb(102, 122, 163), // Blue-Violet (降低饱和度)
    Color.FromArgb(102, 102, 163), // Purple (稍低饱和度)
    Color.FromArgb(143, 102, 163), // Purple-Pink (降低饱和度和亮度)
    Color.FromArgb(163, 102, 143), // Pink (柔和的洋红)
    Color.FromArgb(163, 102, 122)  // Dark-Pink (柔和的玫红)
    };

        // 17 关节 CSV 的关节名称，按列的顺序
        public static readonly List<string> Keypoints = new List<string>
        {
            "Hip", "RHip", "RKnee", "RFoot", "LHip", "LKnee", "LFoot", "Spine", "Thorax",
            "Neck", "Head", "LShoulder", "LElbow", "LWrist", "RShoulder", "RElbow", "RWrist"
        };

        // 预定义各关键点数量的骨架结构
        public static readonly Dictionary<int, int[][]> Connections = new Dictionary<int, int[][]>
    {
        { 17, new int[][] {
            new int[] { 0, 1, 2, 3 },
            new int[] { 0, 4, 5, 6 },
            new int[] { 0, 7, 8, 9, 10 },
            new int[] { 8, 14, 15, 16 },
            new int[] { 8, 11, 12, 13 }
        }},
        { 18, new int[][] {
            new int[] { 0, 1, 2, 3, 4 },
            new int[] { 1, 5, 6, 7 },
            new int[] { 2, 8, 11, 5 },
            new int[] { 8, 9, 10 },
            new int[] { 11, 12, 13 },
            new int[] { 16, 14, 0, 15, 17 }
        }},
            { 34, new int[][] {
            new int[] { 0, 1, 2, 3,26,27},
            new int[] { 31, 30, 27, 28,29},
            new int[] { 16, 15, 14, 13, 12, 11, 2, 4, 5, 6, 7,8,9 },
            new int[] { 17, 14 },
            new int[] { 7, 10 },
            new int[] { 25,24,23,22,0,18,19,20,21 },
            new int[] { 33,24 },
            new int[] { 32,20 },
            }
        },{ 38, new int[][] {
            new int[] { 0, 1, 2, 3,4,5 },
            new int[] { 9,7, 5,6, 8 },
            new int[] { 35,17, 15, 13, 11, 3, 10, 12, 14, 16,34},
            new int[] { 31,17 },
            new int[] { 33,17 },
            new int[] { 37,17 },
             new int[] { 36,16 },
              new int[] { 32,16 },
               new int[] { 30,16 },
            new int[] {25,23, 21, 19,0,18,20,22,24 },
            new int[] { 27,23 },
            new int[] { 29,23 },
            new int[] { 28,22 },
            new int[] { 26,22 }
            }
        }
    };

        /// <summary>
        /// Only counts 18, 34 and 38 are recognised. Any other count, including 17, which does have
        /// a Connections entry, returns false and leaves every index at -1 and connections null.
        /// The two Z indices name the keypoints that CalculateStrides2 treats as the feet, and the
        /// shoulder indices feed CalculateOrientation.
        /// </summary>
        public static bool GetKeypointIndices(int keypointCount, out int leftZIndex, out int rightZIndex, out int lShoulderIndex, out int rShoulderIndex, out int[][] connections)
        {
            // 检查是否是已知关键点数量
            leftZIndex = rightZIndex = lShoulderIndex = rShoulderIndex = -1;
            connections = null;

            if (keypointCount == 18)
            {
                leftZIndex = 13;
                rightZIndex = 10;
                lShoulderIndex = 5;
                rShoulderIndex = 2;
                // The returned array is the one stored in the static dictionary, not a copy, so a
                // caller that edits it changes it for every later call.
                connections = Connections[18];
                return true;
            }
            else if (keypointCount == 34)
            {
                leftZIndex = 21;
                rightZIndex = 25;
                lShoulderIndex = 5;
                rShoulderIndex = 12;
                connections = Connections[34];
                return true;
            }
            else if (keypointCount == 38)
            {
                leftZIndex = 28;
                rightZIndex = 29;
                lShoulderIndex = 12;
                rShoulderIndex = 13;
                connections = Connections[38];
                return true;
            }
            return false;
        }

        /// <summary>
        /// Takes the left-to-right shoulder vector, flattens it and rotates it 90 degrees
        /// anticlockwise about Z. Example: left shoulder (0,0,0) and right shoulder (2,0,5) give
        /// (2,0,5), then (2,0,0), then (1,0,0), then (0,1,0).
        /// </summary>
        public static Vector3d CalculateOrientation(Vector3d lShoulder, Vector3d rShoulder)
        {
            Vector3d vector = Vector3d.Subtract(rShoulder, lShoulder);
            // Dropping Z before Unitize keeps the result horizontal and of length one even when
            // one shoulder is higher than the other.
            vector.Z = 0;
            vector.Unitize();
            // (x, y) becomes (-y, x), which is a quarter turn anticlockwise when viewed from +Z.
            double temp = vector.X;
            vector.X = -vector.Y;
            vector.Y = temp;
            return vector;
        }

        /// <summary>
        /// Walks frames j = 0 to leftZ.Count - 1 and returns the number of strides, appending
        /// results into the caller's trees and lists. Frame j must match CSV row lines[j + 1],
        /// because lines[0] is the header row. rightZ must be at least as long as leftZ. A foot
        /// counts as grounded when its height is strictly below z_threshold. StrideColors gets the
        /// stride number and StrideOrientations gets one vector per stride. StrideIndices and
        /// StrideFootPoints get one branch per stride, and DoubleSupportFrames gets one branch per
        /// run.
        /// </summary>
        public static int CalculateStrides(List<double> leftZ, List<double> rightZ, double z_threshold, GH_Structure<GH_Integer> StrideIndices, List<int> StrideColors, GH_Structure<GH_Integer> DoubleSupportFrames, GH_Structure<GH_Point> StrideFootPoints, List<Vector3d> StrideOrientations, List<string[]> lines, string[] headers)
        {
            int strideCount = 0; // 步态计数
            // Flag states: 3 waits for both feet to be grounded and is also the state after each
            // stride; 0 means both feet are grounded; 1 means one foot has lifted; 2 means the
            // feet have swapped. A stride runs 3, 0, 1, 2 and back to 3.
            int flag = 3; // 0: Beginning, until one of the foot is lifted
            int beginningFrameIndex = 0, endFrameIndex = 0;
            bool isLeftFootFirst = false;
            bool isRightFootFirst = false;

            bool isInDoubleSupport = false; // 标记是否处于双支撑期
            int doubleSupportStart = 0; // 双支撑期开始索引

            for (int j = 0; j < leftZ.Count; j++)
            {
                if (flag == 3 && leftZ[j] < z_threshold && rightZ[j] < z_threshold)
                {
                    flag = 0;
                    beginningFrameIndex = j;
                }
                // The != between the two comparisons acts as exclusive or, so it is true only when
                // exactly one foot is grounded. The two booleans then record which foot stayed
                // down, and exactly one of them is true.
                if (flag == 0 && (leftZ[j] < z_threshold != rightZ[j] < z_threshold))
                {
                    flag++;
                    isLeftFootFirst = leftZ[j] < z_threshold;
                    isRightFootFirst = rightZ[j] < z_threshold;
                }
                else if (flag == 1 && leftZ[j] < z_threshold != isLeftFootFirst && isRightFootFirst != rightZ[j] < z_threshold)
                {
                    flag++;
                }
                else if (!isInDoubleSupport) // ✅ 记录双支撑期开始
                {
                    isInDoubleSupport = true;
                    doubleSupportStart = j;
                }
                // A stride closes on the first frame at flag 2 with both feet grounded, and flag
                // returns to 3, so the next stride begins at the next frame with both feet down.
                // Frames beginningFrameIndex to endFrameIndex inclusive go into branch
                // strideCount. Example: begin 10 and end 40 give 31 indices.
                if (flag == 2 && leftZ[j] < z_threshold && rightZ[j] < z_threshold)
                {
                    endFrameIndex = j;
                    flag++;

                    GH_Path stridePath = new GH_Path(strideCount);
                    for (int k = beginningFrameIndex; k <= endFrameIndex; k++)
                        StrideIndices.Append(new GH_Integer(k), stridePath);
                    StrideColors.Add(strideCount);
                    strideCount++;


                    // 计算足部压力中心和转向角度
                    var stridePoints = new Point3d[3];
                    // Point 0 is the trailing foot at the stride start, point 1 is the leading
                    // foot at the end, and point 2 is the trailing foot at the end. The column
                    // lookups depend on the exact header names, and double.Parse reads dot decimals
                    // whatever the machine's culture.
                    stridePoints[0] = new Point3d(double.Parse(lines[beginningFrameIndex + 1][Array.IndexOf(headers, isLeftFootFirst ? "RFoot_x" : "LFoot_x")], CultureInfo.InvariantCulture), double.Parse(lines[beginningFrameIndex + 1][Array.IndexOf(headers, isLeftFootFirst ? "RFoot_y" : "LFoot_y")], CultureInfo.InvariantCulture), double.Parse(lines[beginningFrameIndex + 1][Array.IndexOf(headers, isLeftFootFirst ? "RFoot_z" : "LFoot_z")], CultureInfo.InvariantCulture));
                    stridePoints[1] = new Point3d(double.Parse(lines[endFrameIndex + 1][Array.IndexOf(headers, isLeftFootFirst ? "LFoot_x" : "RFoot_x")], CultureInfo.InvariantCulture), double.Parse(lines[endFrameIndex + 1][Array.IndexOf(headers, isLeftFootFirst ? "LFoot_y" : "RFoot_y")], CultureInfo.InvariantCulture), double.Parse(lines[endFrameIndex + 1][Array.IndexOf(headers, isLeftFootFirst ? "LFoot_z" : "RFoot_z")], CultureInfo.InvariantCulture));
                    stridePoints[2] = new Point3d(double.Parse(lines[endFrameIndex + 1][Array.IndexOf(headers, isLeftFootFirst ? "RFoot_x" : "LFoot_x")], CultureInfo.InvariantCulture), double.Parse(lines[endFrameIndex + 1][Array.IndexOf(headers, isLeftFootFirst ? "RFoot_y" : "LFoot_y")], CultureInfo.InvariantCulture), double.Parse(lines[endFrameIndex + 1][Array.IndexOf(headers, isLeftFootFirst ? "RFoot_z" : "LFoot_z")], CultureInfo.InvariantCulture));

                    // strideCount has already been incremented, so strideCount - 1 is this
                    // stride's own branch number, the same one used in StrideIndices.
                    var path = new GH_Path(strideCount - 1);
                    StrideFootPoints.Append(new GH_Point(stridePoints[0]), path);
                    StrideFootPoints.Append(new GH_Point(stridePoints[1]), path);
                    StrideFootPoints.Append(new GH_Point(stridePoints[2]), path);

                    // The stride orientation uses the shoulders at the closing frame. A header
                    // name that is not found makes Array.IndexOf return -1, and the row lookup
                    // then throws.
                    Vector3d LeftShoulder = new Vector3d(double.Parse(lines[endFrameIndex + 1][Array.IndexOf(headers, "LShoulder_x")], CultureInfo.InvariantCulture), double.Parse(lines[endFrameIndex + 1][Array.IndexOf(headers, "LShoulder_y")], CultureInfo.InvariantCulture), double.Parse(lines[endFrameIndex + 1][Array.IndexOf(headers, "LShoulder_z")], CultureInfo.InvariantCulture));
                    Vector3d RightShoulder = new Vector3d(double.Parse(lines[endFrameIndex + 1][Array.IndexOf(headers, "RShoulder_x")], CultureInfo.InvariantCulture), double.Parse(lines[endFrameIndex + 1][Array.IndexOf(headers, "RShoulder_y")], CultureInfo.InvariantCulture), double.Parse(lines[endFrameIndex + 1][Array.IndexOf(headers, "RShoulder_z")], CultureInfo.InvariantCulture));
                    var orientation = CalculateOrientation(LeftShoulder, RightShoulder);
                    StrideOrientations.Add(orientation);
                }
                // A run closes at the end of any frame that leaves flag at 0 or 1, and it covers
                // doubleSupportStart to j - 1. If it opened in the same frame, the range is empty,
                // nothing is appended and no branch is created. PathCount, which numbers the
                // branches, then stays the same for the next run.
                if (isInDoubleSupport)
                {
                    if (flag == 0 || flag == 1) // ✅ 结束双支撑期
                    {
                        isInDoubleSupport = false;
                        GH_Path doubleSupportPath = new GH_Path(DoubleSupportFrames.PathCount);
                        for (int k = doubleSupportStart; k < j; k++)
                            DoubleSupportFrames.Append(new GH_Integer(k), doubleSupportPath);

                    }
                }
            }

            // A run still open after the last frame is written through the final frame inclusive.
            if (isInDoubleSupport)
            {
                GH_Path doubleSupportPath = new GH_Path(DoubleSupportFrames.PathCount);
                for (int k = doubleSupportStart; k < leftZ.Count; k++)
                    DoubleSupportFrames.Append(new GH_Integer(k), doubleSupportPath);
            }

            return strideCount;
        }

        /// <summary>
        /// Runs the same state machine as CalculateStrides but reads each row's keypoints from JSON
        /// in column bodyIndex. It builds every output itself except StrideColors, which must be a
        /// non-null list supplied by the caller. Row i's cell must be a JSON array whose first
        /// element has a Keypoints array of objects with X, Y and Z. Here a foot is grounded when
        /// its height is at or below z_threshold. Stride and double-support indices are row numbers
        /// of lines, not zero-based frame numbers. If no row is non-empty, connections stays null
        /// and 0 is returned.
        /// </summary>
        public static int CalculateStrides2(List<string[]> lines, int bodyIndex, double z_threshold, out GH_Structure<GH_Integer> StrideIndices, List<int> StrideColors, out GH_Structure<GH_Integer> DoubleSupportFrames, out GH_Structure<GH_Point> StrideFootPoints, out List<Vector3d> StrideOrientations, out int[][] connections,
            out List<double> LeftZ, out List<double> RightZ, out List<Vector3d> Orientations, out Dictionary<int, List<JObject>> keypointsCache, int skippedRows = 1)
        {
            int strideCount = 0; // 步态计数
            int flag = 3; // 0: Beginning, until one of the foot is lifted
            bool isLeftFootFirst = false;
            bool isRightFootFirst = false;

            bool isInDoubleSupport = false; // 标记是否处于双支撑期
            int doubleSupportStart = 0; // 双支撑期开始索引

            DoubleSupportFrames = new GH_Structure<GH_Integer>();
            StrideIndices = new GH_Structure<GH_Integer>();
            StrideFootPoints = new GH_Structure<GH_Point>();
            StrideOrientations = new List<Vector3d>();

            Orientations = new List<Vector3d>();

            int subkeypointsCount = 0;
            int leftZIndex = -1;
            int rightZIndex = -1;
            int lShoulderIndex = -1;
            int rShoulderIndex = -1;
            connections = null;

            bool HasConfigrationFound = false;



            LeftZ = new List<double>();
            RightZ = new List<double>();

            keypointsCache = new Dictionary<int, List<JObject>>();

            int currentBeginningFrameIndex = skippedRows;
            int currentEndFrameIndex = skippedRows;

            // Row 0 is the header. Each later row adds exactly one entry to LeftZ, RightZ and
            // Orientations, so entry i - 1 belongs to row i.
            for (int i = 1; i < lines.Count; i++)
            {
                // Rows whose body cell is blank or "[]" get NaN heights and a zero orientation and
                // never reach the state machine. Before the first non-empty row they also increase
                // skippedRows. A row with fewer than bodyIndex + 1 fields throws on the index.
                if (!HasConfigrationFound)
                {
                    var localLine = lines[i];
                    if (string.IsNullOrWhiteSpace(localLine[bodyIndex]) || localLine[bodyIndex] == "[]")
                    {
                        LeftZ.Add(double.NaN);
                        RightZ.Add(double.NaN);
                        Orientations.Add(Vector3d.Zero);
                        skippedRows++;
                        continue;
                    }
                }

                HasConfigrationFound = true;

                var line = lines[i];
                if (string.IsNullOrWhiteSpace(line[bodyIndex]) || line[bodyIndex] == "[]")
                {
                    LeftZ.Add(double.NaN);
                    RightZ.Add(double.NaN);
                    Orientations.Add(Vector3d.Zero);
                    continue;
                }

                // 从缓存中获取 Keypoints，如果不存在再解析
                if (!keypointsCache.TryGetValue(i, out var keypoints))
                {
                    // Only the first body in the array is used. The cache starts empty on each
                    // call and each row is visited once, so every non-empty row is parsed here.
                    // The stored list is read again for a stride's first row and is handed back to
                    // the caller.
                    keypoints = JArray.Parse(line[bodyIndex])[0]["Keypoints"].ToObject<List<JObject>>();
                    keypointsCache[i] = keypoints;
                }

                // 快速获取必要字段
                var goalKeypointsCount = keypoints.Count;

                // 直接通过 Count 快速检查是否匹配已知的关键点数量
                if (subkeypointsCount == 0)
                {
                    // The layout is fixed by the first non-empty row, and later rows are indexed
                    // with its positions whatever their own count. A count other than 18, 34 or 38
                    // throws, and that includes 17.
                    subkeypointsCount = goalKeypointsCount;

                    if (!GetKeypointIndices(subkeypointsCount, out leftZIndex, out  rightZIndex, out lShoulderIndex, out  rShoulderIndex, out connections))
                    {
                        throw new InvalidOperationException("不支持的Keypoints数量");
                    }
                }

                // These two Z values are the foot heights compared with z_threshold below.
                double Z1 = keypoints[leftZIndex]["Z"].ToObject<double>();
                double Z2 = keypoints[rightZIndex]["Z"].ToObject<double>();

                LeftZ.Add(Z1);
                RightZ.Add(Z2);

                // 计算方向
                Vector3d lShoulder = new Vector3d(
                 keypoints[lShoulderIndex]["X"].ToObject<double>(),
                 keypoints[lShoulderIndex]["Y"].ToObject<double>(),
                  keypoints[lShoulderIndex]["Z"].ToObject<double>()
                    );

                Vector3d rShoulder = new Vector3d(
                 keypoints[rShoulderIndex]["X"].ToObject<double>(),
                 keypoints[rShoulderIndex]["Y"].ToObject<double>(),
                  keypoints[rShoulderIndex]["Z"].ToObject<double>()
                    );

                // Every non-empty row gets an orientation, while StrideOrientations gets only one
                // per stride.
                var orientation = CalculateOrientation(lShoulder, rShoulder);
                Orientations.Add(orientation);

                // Because of <=, a height exactly equal to z_threshold counts as grounded here,
                // whereas CalculateStrides would count it as lifted.
                if (flag == 3 && Z1 <= z_threshold && Z2 <= z_threshold)
                {
                    flag = 0;
                    currentBeginningFrameIndex = i;
                }

                if (flag == 0 && (Z1 <= z_threshold) != (Z2 <= z_threshold))
                {
                    flag++;
                    isLeftFootFirst = Z1 <= z_threshold;
                    isRightFootFirst = Z2 <= z_threshold;
                }
                else if (flag == 1 && Z1 <= z_threshold != isLeftFootFirst && isRightFootFirst != Z2 <= z_threshold)
                {
                    flag++;
                } else if (!isInDoubleSupport) // ✅ 记录双支撑期开始
                {
                    isInDoubleSupport = true;
                    doubleSupportStart = i;
                }

                if (flag == 2 && Z1 <= z_threshold && Z2 <= z_threshold)
                {

                    currentEndFrameIndex = i;

                    flag++;


                    // Branch strideCount holds row numbers currentBeginningFrameIndex to
                    // currentEndFrameIndex inclusive.
                    GH_Path stridePath = new GH_Path(strideCount);
                    for (int k = currentBeginningFrameIndex; k <= currentEndFrameIndex; k++)
                        StrideIndices.Append(new GH_Integer(k), stridePath);
                    StrideColors.Add(strideCount);
                    strideCount++;

                    // 计算足部压力中心和转向角度
                    var stridePoints = new Point3d[3];
                    // As in CalculateStrides, point 0 is the trailing foot at the stride start (its
                    // row is already in the cache); points 1 and 2 come from the closing row.
                    var beginningKeypoints = keypointsCache[currentBeginningFrameIndex];
                    stridePoints[0] = new Point3d(
                        beginningKeypoints[isLeftFootFirst ? rightZIndex : leftZIndex]["X"].ToObject<double>(),
                        beginningKeypoints[isLeftFootFirst ? rightZIndex : leftZIndex]["Y"].ToObject<double>(),
                        beginningKeypoints[isLeftFootFirst ? rightZIndex : leftZIndex]["Z"].ToObject<double>()

                        );

                    stridePoints[1] = new Point3d(
                        keypoints[isLeftFootFirst ? leftZIndex : rightZIndex]["X"].ToObject<double>(),
                        keypoints[isLeftFootFirst ? leftZIndex : rightZIndex]["Y"].ToObject<double>(),
                        keypoints[isLeftFootFirst ? leftZIndex : rightZIndex]["Z"].ToObject<double>()

                        );

                    stridePoints[2] = new Point3d(
                        keypoints[isLeftFootFirst ? rightZIndex : leftZIndex]["X"].ToObject<double>(),
                        keypoints[isLeftFootFirst ? rightZIndex : leftZIndex]["Y"].ToObject<double>(),
                        keypoints[isLeftFootFirst ? rightZIndex : leftZIndex]["Z"].ToObject<double>()

                        );
                    // strideCount - 1 again names this stride's own branch.
                    var path = new GH_Path(strideCount - 1);
                    StrideFootPoints.Append(new GH_Point(stridePoints[0]), path);
                    StrideFootPoints.Append(new GH_Point(stridePoints[1]), path);
                    StrideFootPoints.Append(new GH_Point(stridePoints[2]), path);

                    if (keypoints != null)
                    {
                        Vector3d lShoulder2 = new Vector3d(
                         keypoints[lShoulderIndex]["X"].ToObject<double>(),
                         keypoints[lShoulderIndex]["Y"].ToObject<double>(),
                          keypoints[lShoulderIndex]["Z"].ToObject<double>()
                            );

                        Vector3d rShoulder2 = new Vector3d(
                         keypoints[rShoulderIndex]["X"].ToObject<double>(),
                         keypoints[rShoulderIndex]["Y"].ToObject<double>(),
                          keypoints[rShoulderIndex]["Z"].ToObject<double>()
                            );


                        // Uses the closing row's shoulders, giving the same vector that was just
                        // added to Orientations for this row.
                        var StrideOrientation = CalculateOrientation(lShoulder2, rShoulder2);
                        StrideOrientations.Add(StrideOrientation);
                    }

                }
                if (isInDoubleSupport)
                {
                    if (flag == 0 || flag == 1) // ✅ 结束双支撑期
                    {
                        isInDoubleSupport = false;
                        // Same closing rule as in CalculateStrides: the run ends before row i, and
                        // an empty run adds no branch.
                        GH_Path doubleSupportPath = new GH_Path(DoubleSupportFrames.PathCount);
                        for (int k = doubleSupportStart; k < i; k++)
                            DoubleSupportFrames.Append(new GH_Integer(k), doubleSupportPath);

                    }
                }
            }

            // A run still open after the last row is flushed here.
            if (isInDoubleSupport)
            {
                GH_Path doubleSupportPath = new GH_Path(DoubleSupportFrames.PathCount);
                // Indices are row numbers, so the run goes up to the last row inclusive.
                for (int k = doubleSupportStart; k < lines.Count; k++)
                    DoubleSupportFrames.Append(new GH_Integer(k), doubleSupportPath);
            }

            return strideCount;
        }
    }

}
