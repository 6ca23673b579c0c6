/*
 * Tests for the walk-analysis components, run through the Gh helper on small synthetic CSVs and on
 * a shared recording. Csv17 builds a 17-joint walk whose frames advance 0.1 along Y, with feet
 * raised as Walk says, so the expected joints, foot points and stride frames can be worked out by
 * hand. Components are chained with Set and Wire, run together by Gh.Run and checked through their
 * outputs, status text, errors and the draw calls their previews record. Failure cases feed
 * malformed files and check the status or error that results. The colour tests pin each
 * visualizer's scale at both ends and just outside them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Components.Component;
using Components.Component.keypointspaser;
using Components.GHData;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Xunit;

namespace Tests
{
    /// <summary>The recorded-walk components: extraction, parsing, splitting, strides and their visualizers.</summary>
    public class AnalysisTests
    {
        /// <summary>
        /// Column order of the 17-joint layout; an index here is the joint's place in a branch, so
        /// index 3 (RFoot) is what the extraction test reads.
        /// </summary>
        private static readonly string[] Joints17 = ["Hip", "RHip", "RKnee", "RFoot", "LHip", "LKnee", "LFoot", "Spine", "Thorax", "Neck", "Head", "LShoulder", "LElbow", "LWrist", "RShoulder", "RElbow", "RWrist"];

        /// <summary>Both feet down, the right swings, both down, the left swings, both down.</summary>
        private static readonly (double Left, double Right)[] Walk =
            [(0, 0), (0, 0.2), (0, 0.2), (0, 0.2), (0, 0), (0.2, 0), (0.2, 0), (0.2, 0), (0, 0)];

        /// <summary>A 17-joint CSV: frame_id, then x, y, z of every joint; it walks 0.1 a frame along Y.</summary>
        private static string Csv17(IEnumerable<(double Left, double Right)> feet)
        {
            // Header: frame_id, then Hip_x, Hip_y, Hip_z and so on, three columns a joint, 52
            // columns in all.
            var rows = new List<string> { "frame_id," + string.Join(",", Joints17.SelectMany(j => new[] { j + "_x", j + "_y", j + "_z" })) };
            // Pairs each foot-height entry with its frame number, which becomes both frame_id and
            // the walk's progress.
            foreach (var (foot, frame) in feet.Select((f, i) => (f, i)))
            {
                // Frame 8 stands at y = 0.8, so the 9-frame Walk covers 0.8 along Y.
                var y = 0.1 * frame;
                // Only feet and shoulders differ: the left foot sits at x = -0.1 and the right at
                // x = 0.1 and 0.3 ahead, both with Z from Walk; shoulders are at height 1.5; every
                // other joint is at (0, y, 1).
                var joints = Joints17.Select(j => j switch
                {
                    "LFoot" => (-0.1, y, foot.Left),
                    "RFoot" => (0.1, y + 0.3, foot.Right),
                    "LShoulder" => (-0.2, y, 1.5),
                    "RShoulder" => (0.2, y, 1.5),
                    _ => (0.0, y, 1.0)
                });
                // Invariant formatting keeps dot decimals and prints 0.0 as 0, which the "17:x"
                // case relies on when it replaces the "0,0," that opens row 0.
                rows.Add(frame + "," + string.Join(",", joints.Select(p => FormattableString.Invariant($"{p.Item1},{p.Item2},{p.Item3}"))));
            }
            return string.Join("\n", rows);
        }

        private static string Header => "Timestamp,Body,RCS,PyMessage,GhMessage";

        [Fact]
        public void KeypointsExtract_reads_both_layouts_into_one_branch_a_row()
        {
            var old = new KeypointsExtract().Set("FilePath", Gh.Temp("walk17.csv", Csv17(Walk.Take(2))));
            var recorded = new KeypointsExtract().Set("FilePath", Gh.Recording);
            Gh.Run(old, recorded);

            Assert.Equal("提取完成", old.Status());
            var tree = old.Tree("FileKeypoints");
            Assert.Equal(new[] { 17, 17 }, tree.Paths.Select(p => tree.get_Branch(p).Count));
            // Branch 1, index 3 is RFoot at frame 1: x 0.1, y 0.1 + 0.3 = 0.4, z 0.2 from Walk[1];
            // compared as text in GH_Point's "{x, y, z}" form.
            Assert.Equal(new GH_Point(new Point3d(0.1, 0.4, 0.2)).ToString(), tree.get_Branch(1)[3].ToString());

            var frames = recorded.Tree("FileKeypoints");
            // The recording yields 23 branches; the first is empty and the second holds 34 points,
            // the layout the 34-joint parser reads.
            Assert.Equal(23, frames.PathCount);
            Assert.Empty(frames.get_Branch(0));
            Assert.Equal(34, frames.get_Branch(1).Count);
        }

        [Theory]
        [InlineData(null, "文件不存在")]
        [InlineData("", "文件为空")]
        [InlineData("a,b\n1,2", "不支持的CSV文件")]
        [InlineData("17:x", "CSV中存在无效数据 @ 第1行 第0点")]
        [InlineData("Timestamp,Body,RCS,PyMessage,GhMessage\n1,\"[{\"\"Keypoints\"\":3}]\",,,", "解析Body列时出错 @ 第1行")]
        public void KeypointsExtract_reports_what_is_wrong_with_the_file(string content, string status)
        {
            // The sentinel becomes a one-frame 17-joint CSV whose Hip_x in row 0 is "x", so the
            // status names row 1 and point 0.
            if (content == "17:x") content = Csv17(Walk.Take(1)).Replace("\n0,0,", "\n0,x,");
            var path = content == null ? Path.Combine(Path.GetTempPath(), "missing.csv") : Gh.Temp("bad.csv", content);
            var extract = new KeypointsExtract().Set("FilePath", path);
            Gh.Run(extract);
            Assert.StartsWith(status, extract.Status());
            // Each failure leaves FileKeypoints empty rather than partly filled.
            Assert.Empty(extract.Out("FileKeypoints"));
        }

        [Fact]
        public void KeypointsParsers_split_branches_into_joint_lists()
        {
            var extract17 = new KeypointsExtract().Set("FilePath", Gh.Temp("walk17.csv", Csv17(Walk.Take(3))));
            var parse17 = new KeypointsParser17().Wire("FileKeypoints", extract17, "FileKeypoints");
            var extract34 = new KeypointsExtract().Set("FilePath", Gh.Recording);
            var parse34 = new KeypointsParser34().Wire("FileKeypoints", extract34, "FileKeypoints");
            // Points typed in as text in two forms: braces with commas for the 18-point parser,
            // spaces only with a .5 fraction for the 38-point one.
            var parse18 = new KeypointsParser18().Set("FileKeypoints", Enumerable.Range(0, 18).Select(i => (object)$"{{{i}, 0, 0}}").ToArray());
            var parse38 = new KeypointsParser38().Set("FileKeypoints", Enumerable.Range(0, 38).Select(i => (object)$"{i}.5 0 0").ToArray());
            // Dot decimals read the same on a machine that writes decimal commas.
            Gh.InGermanCulture(() => Gh.Run(extract17, parse17, extract34, parse34, parse18, parse38));

            // RFoot over frames 0 to 2: y is 0.1·f + 0.3 and z follows Walk's right foot, 0 then
            // 0.2 twice.
            Assert.Equal(new object[] { new Point3d(0.1, 0.3, 0), new Point3d(0.1, 0.4, 0.2), new Point3d(0.1, 0.5, 0.2) }, parse17.Out("RFoot"));
            // The 23 recorded branches give 21 LeftFoot points, and the first equals point 21 of
            // branch 1, so LeftFoot is index 21 of the 34-point layout.
            Assert.Equal(21, parse34.Out("LeftFoot").Count);
            Gh.Near(((GH_Point)extract34.Tree("FileKeypoints").get_Branch(1)[21]).Value, (Point3d)parse34.Out("LeftFoot")[0]);
            // LeftEar is the last of 18 points, index 17; RightHandPinky1 is the last of 38, index
            // 37, whose text "37.5 0 0" still reads as 37.5 under the German culture.
            Assert.Equal(new Point3d(17, 0, 0), parse18.One<Point3d>("LeftEar"));
            Assert.Equal(new Point3d(37.5, 0, 0), parse38.One<Point3d>("RightHandPinky1"));
        }

        [Fact]
        public void KeypointsParser_without_a_branch_of_its_count_reports_an_error()
        {
            // 17 points to an 18-point parser: no branch has its count, so it gives a single error
            // and no Nose output.
            var parse = new KeypointsParser18().Set("FileKeypoints", Enumerable.Range(0, 17).Select(i => (object)$"{i},0,0").ToArray());
            Gh.Run(parse);
            Assert.StartsWith("所有分支的关键点数量都不是 18", Assert.Single(parse.Errors()));
            Assert.Empty(parse.Out("Nose"));
        }

        [Fact]
        public void SplitCsvById_writes_one_file_a_person()
        {
            // A copy in the temp folder, because the split files are written beside the source
            // with the person's Id as a prefix.
            var source = Gh.Temp("walk.csv", File.ReadAllText(Gh.Recording));
            var split = new SplitCsvById().Set("FilePath", source);
            Gh.Run(split);

            Assert.Equal("文件拆分完成", split.Status());
            // Column 1 is the Body JSON; a person's body is found by matching the text "Id":N in
            // it.
            var rows = Components.Component.Utils2.ReadCsv(Path.Combine(Path.GetDirectoryName(source), "2_walk.csv"));
            // Person 2's file keeps 24 rows, yet a body with Id 2 appears only in rows 7 and 8,
            // and no body with Id 1 appears at all.
            Assert.Equal(24, rows.Count);
            Assert.Equal(new[] { 7, 8 }, Enumerable.Range(0, rows.Count).Where(i => rows[i][1].Contains("\"Id\":2")));
            Assert.DoesNotContain(rows, row => row[1].Contains("\"Id\":1"));
            Assert.Equal(21, Components.Component.Utils2.ReadCsv(Path.Combine(Path.GetDirectoryName(source), "1_walk.csv"))
                .Count(row => row[1].Contains("\"Id\":1")));
        }

        [Theory]
        [InlineData("Timestamp,Body\n1,[]", "文件不是Human_HSI类型")]
        [InlineData("Timestamp,Body,RCS,PyMessage,GhMessage\n1,[{,,,", "解析Body列时出错 @ 第1行")]
        [InlineData("", "文件为空")]
        public void SplitCsvById_reports_what_is_wrong_with_the_file(string content, string status)
        {
            // The first case has a header that lacks RCS, PyMessage and GhMessage and is refused
            // as the wrong file type.
            var split = new SplitCsvById().Set("FilePath", Gh.Temp("bad.csv", content));
            Gh.Run(split);
            Assert.StartsWith(status, split.Status());
        }

        [Fact]
        public void StridesAnalyze_finds_the_strides_of_a_recording()
        {
            // FrameIndex 3 picks the frame drawn alone as SingleFrameLines.
            var strides = new StridesAnalyze().Set("FilePath", Gh.Recording).Set("ZThreshold", 0.1).Set("FrameIndex", 3);
            Gh.Run(strides);

            Assert.Equal("分析完成", strides.Status());
            Assert.Equal(2, strides.One<int>("Strides"));
            var indices = strides.Tree("StrideIndices");
            // The first stride runs from frame 2 to frame 10, so its branch holds nine indices.
            Assert.Equal(new[] { "2", "10" }, new[] { indices.get_Branch(0)[0].ToString(), indices.get_Branch(0)[8].ToString() });
            var poses = strides.Tree("PoseLines");
            Assert.Equal(21, poses.PathCount);
            // 33 lines a pose, one fewer than the 34 keypoints they link.
            Assert.All(poses.Paths, path => Assert.Equal(33, poses.get_Branch(path).Count));
            Assert.Equal(33, strides.Out("SingleFrameLines").Count);
            Assert.Equal(new object[] { new Point3d(0.05, -0.1, 0), new Point3d(-0.05, 1.1, 0), new Point3d(0.05, 0.7, 0) },
                strides.Tree("StrideFootPoints").get_Branch(0).Cast<GH_Point>().Select(p => (object)new Point3d(Math.Round(p.Value.X, 3), Math.Round(p.Value.Y, 3), p.Value.Z)));
            Assert.Equal(new object[] { new Vector3d(0, 1, 0), new Vector3d(0, 1, 0) }, strides.Out("StrideOrientations"));
        }

        [Fact]
        public void StridesAnalyze_reads_a_17_joint_walk_and_draws_every_other_frame()
        {
            // The Id of RhinoDataTests.Body(2) is wired in as FrameInterval; the preview check
            // below shows it drawing every second frame.
            var interval = new DeconstructBody().Set("Body", new GHBody(RhinoDataTests.Body(2)));
            var strides = new StridesAnalyze().Set("FilePath", Gh.Temp("walk17.csv", Csv17(Walk))).Set("ZThreshold", 0.1).Set("FrameIndex", 1)
                .Wire("FrameInterval", interval, "Id");
            Gh.InGermanCulture(() => Gh.Run(interval, strides));

            // The whole 9-frame Walk counts as one stride, with frames 6 to 8 as double support.
            Assert.Equal(1, strides.One<int>("Strides"));
            Assert.Equal(Enumerable.Range(0, 9).Select(i => i.ToString()), strides.Tree("StrideIndices").AllData(true).Select(i => i.ToString()));
            Assert.Equal(new[] { "6", "7", "8" }, strides.Tree("DoubleSupportFrames").AllData(true).Select(i => i.ToString()));
            var poses = strides.Tree("PoseLines");
            Assert.Equal(9, poses.PathCount);
            // 16 lines a pose for 17 joints.
            Assert.All(poses.Paths, path => Assert.Equal(16, poses.get_Branch(path).Count));
            // The right foot at frame 0 (y 0.3), then the left and right at frame 8 (y 0.8 and 0.8
            // + 0.3 = 1.1), all with z 0 from Walk.
            Assert.Equal(new object[] { new Point3d(0.1, 0.3, 0), new Point3d(-0.1, 0.8, 0), new Point3d(0.1, 1.1, 0) }, strides.Out("StrideFootPoints"));

            // Frames 0, 2, 4, 6 and 8 in their stride colour, frame 1 again in red.
            var drawn = strides.Preview();
            Assert.Equal(5 * 16, drawn.Count(d => d.Color != Color.Red));
            Assert.Equal(16, drawn.Count(d => d.Color == Color.Red));
        }

        [Theory]
        [InlineData("Timestamp,Body,RCS,PyMessage,GhMessage\n1,\"[{\"\"Keypoints\"\":[{\"\"X\"\":0,\"\"Y\"\":0,\"\"Z\"\":0}]}]\",,,", "不支持的Keypoints数量")]
        [InlineData("frame_id,x\n0,1", null)]
        [InlineData("", null)]
        public void StridesAnalyze_reports_what_it_cannot_read(string content, string error)
        {
            var strides = new StridesAnalyze().Set("FilePath", Gh.Temp("bad.csv", content)).Set("ZThreshold", 0.1);
            Gh.Run(strides);
            // The one-keypoint body is read, but no layout has that count, so it gives that single
            // error; the other two files end with a status text instead.
            if (error != null) Assert.Equal(new[] { error }, strides.Errors());
            else Assert.Equal(content == "" ? "文件为空" : "不支持的CSV文件", strides.Status());
        }

        [Fact]
        public void CalculateStrides2_finds_stride_and_double_support_rows()
        {
            // Every keypoint of walk frame f stands at Y = f.
            var keypoints = new Func<(double Left, double Right), int, string>((feet, frame) => "[{\"Keypoints\":[" + string.Join(",", Enumerable.Range(0, 34).Select(i =>
                FormattableString.Invariant($"{{\"X\":{i},\"Y\":{frame},\"Z\":{(i == 21 ? feet.Left : i == 25 ? feet.Right : 1)}}}"))) + "]}]");
            // Row 0 is a header with a single Body column, so walk frame f sits at row f + 1 and
            // every result below is a row number.
            var lines = new List<string[]> { new[] { "Body" } };
            lines.AddRange(Walk.Select((feet, frame) => new[] { keypoints(feet, frame) }));

            // Column 0 holds the Body JSON; 0.1 is the Z threshold, below Walk's lift of 0.2.
            var strides = Components.Component.Utils2.CalculateStrides2(lines, 0, 0.1, out var indices, new List<int>(), out var doubleSupport,
                out var footPoints, out _, out var connections, out var left, out _, out _, out _);
            Assert.Equal(1, strides);
            // Rows 1 to 9 are the same nine frames as in the 17-joint test, shifted by the header.
            Assert.Equal(Enumerable.Range(1, 9), indices.AllData(true).Select(i => ((GH_Integer)i).Value));
            Assert.Equal(new[] { 7, 8, 9 }, doubleSupport.AllData(true).Select(i => ((GH_Integer)i).Value));
            // The trailing (right) foot at the first and last row, the leading (left) foot at the last.
            Assert.Equal(new[] { new Point3d(25, 0, 0), new Point3d(21, 8, 0), new Point3d(25, 8, 0) }, footPoints.AllData(true).Select(p => ((GH_Point)p).Value));
            // left holds 9 entries, one per walk row.
            Assert.Equal(9, left.Count);
            // The connection table is looked up by keypoint count and handed out as the same
            // instance.
            Assert.Same(Components.Component.Utils2.Connections[34], connections);

            // Appends a 33-keypoint row: the Replace drops the last keypoint of a fresh frame.
            lines.Add([keypoints((0, 0), 0).Replace(",{\"X\":33,\"Y\":0,\"Z\":1}", "")]);
            // After this only that 33-keypoint row follows the header, and the call throws
            // InvalidOperationException.
            lines.RemoveRange(1, 9);
            Assert.Throws<InvalidOperationException>(() => Components.Component.Utils2.CalculateStrides2(lines, 0, 0.1, out _, new List<int>(),
                out _, out _, out _, out _, out _, out _, out _, out _));
        }

        [Fact]
        public void Visualizers_measure_each_stride_of_the_recording()
        {
            var strides = new StridesAnalyze().Set("FilePath", Gh.Recording).Set("ZThreshold", 0.1);
            // Every visualizer reads the outputs of the one StridesAnalyze; FrameRate 8 turns
            // frame counts into seconds.
            var cadence = new VisualizeCadence().Wire("StrideIndices", strides, "StrideIndices").Wire("PoseLines", strides, "PoseLines").Set("FrameRate", 8);
            var length = new VisualizeStrideLength();
            var width = new VisualizeStrideWidth();
            foreach (var visualizer in new GH_ComponentList { length, width })
                foreach (var input in new[] { "StrideIndices", "PoseLines", "StrideFootPoints", "StrideOrientations" })
                    visualizer.Wire(input, strides, input);
            var velocity = new VisualizeStrideVelocity().Wire("StrideIndices", strides, "StrideIndices").Wire("PoseLines", strides, "PoseLines")
                .Wire("StrideLengths", length, "StrideLengths").Set("FrameRate", 8);
            var support = new DoubleSupportTimeVisualizer().Wire("PoseLines", strides, "PoseLines").Wire("DoubleSupportFrames", strides, "DoubleSupportFrames").Set("FrameRate", 8);
            Gh.Run(strides, cadence, length, width, velocity, support);

            // 9 frames a stride at 8 frames a second; the trailing foot moves 0.8 along the heading.
            Assert.Equal(new[] { 106.667, 106.667 }, cadence.Out("Cadences").Select(c => Math.Round((double)c, 3)));
            Assert.Equal(new[] { 0.8, 0.8 }, length.Out("StrideLengths").Select(c => Math.Round((double)c, 6)));
            // Velocity is length over time: 0.8 / (9 / 8 s) = 0.711.
            Assert.Equal(new[] { 0.711, 0.711 }, velocity.Out("StrideVelocities").Select(c => Math.Round((double)c, 3)));
            Assert.Equal(new[] { 0.1, 0.1 }, width.Out("StrideWidths").Select(c => Math.Round((double)c, 6)));
            // Duration is double-support frames over rate: 6 / 8 = 0.75 and 4 / 8 = 0.5.
            Assert.Equal(new object[] { 0.75, 0.5 }, support.Out("Durations"));
            // Cadence draws each pose of a stride: 9 frames of 33 lines for the first, 8 for the
            // second.
            Assert.Equal(new[] { 9 * 33, 8 * 33 }, cadence.Tree("VisualLines").Paths.Select(p => cadence.Tree("VisualLines").get_Branch(p).Count));
        }

        private class GH_ComponentList : List<Grasshopper.Kernel.GH_Component> { }

        /// <summary>
        /// The only pose line, vertical and at frame 0, so a stride draws only if its indices
        /// include frame 0.
        /// </summary>
        private static readonly object Pose = new Line(0, 0, 0, 0, 0, 1);
        /// <summary>
        /// Frame numbers 0 to count − 1, one stride of count frames.
        /// </summary>
        private static object[] Frames(int count) => Enumerable.Range(0, count).Cast<object>().ToArray();

        /// <summary>
        /// Runs the visualizer and requires every recorded draw call to share one colour, which it
        /// returns as ARGB.
        /// </summary>
        private static int Colour(Grasshopper.Kernel.GH_Component visualizer)
        {
            Gh.Run(visualizer);
            return visualizer.Preview().Select(d => d.Color.ToArgb()).Distinct().Single();
        }

        /// <summary>
        /// Cadence is 120 · rate / frames: 120·1/2 = 60 and 120·13/12 = 130 are the ends, both with
        /// green 60; 40 and 240 fall outside and turn pure blue and pure red. The recording's
        /// 120·8/9 gives 106.667.
        /// </summary>
        [Theory]
        [InlineData(2, 1, 0, 60, 255)]
        [InlineData(12, 13, 255, 60, 0)]
        [InlineData(3, 1, 0, 0, 255)]
        [InlineData(1, 2, 255, 0, 0)]
        public void Cadence_colours_from_blue_at_60_to_red_at_130(int frames, int frameRate, int r, int g, int b) =>
            Assert.Equal(Color.FromArgb(r, g, b).ToArgb(), Colour(new VisualizeCadence().Set("StrideIndices", Frames(frames)).Set("PoseLines", Pose).Set("FrameRate", frameRate)));

        /// <summary>
        /// Only the third foot point moves, along the heading Y, and the measured length equals
        /// that distance.
        /// </summary>
        [Theory]
        [InlineData(0.8, 0, 60, 255)]
        [InlineData(1.8, 255, 60, 0)]
        [InlineData(0.5, 0, 0, 255)]
        [InlineData(2, 255, 0, 0)]
        public void StrideLength_colours_from_blue_at_0_8_to_red_at_1_8(double stride, int r, int g, int b) =>
            Assert.Equal(Color.FromArgb(r, g, b).ToArgb(), Colour(new VisualizeStrideLength().Set("StrideIndices", 0).Set("PoseLines", Pose)
                .Set("StrideFootPoints", Point3d.Origin, Point3d.Origin, new Point3d(0, stride, 0)).Set("StrideOrientations", Vector3d.YAxis)));

        /// <summary>
        /// One frame at rate 1 makes the stride last 1 s, so velocity equals the given length; 0.6
        /// and 1.7 are the ends.
        /// </summary>
        [Theory]
        [InlineData(0.6, 0, 60, 255)]
        [InlineData(1.7, 255, 60, 0)]
        [InlineData(0.5, 0, 0, 255)]
        [InlineData(2, 255, 0, 0)]
        public void StrideVelocity_colours_from_blue_at_0_6_to_red_at_1_7(double stride, int r, int g, int b) =>
            Assert.Equal(Color.FromArgb(r, g, b).ToArgb(), Colour(new VisualizeStrideVelocity().Set("StrideIndices", 0).Set("PoseLines", Pose)
                .Set("StrideLengths", stride).Set("FrameRate", 1)));

        /// <summary>
        /// Only the middle foot point moves sideways, by offset, from the line between the first
        /// and third, and the measured width equals that offset.
        /// </summary>
        [Theory]
        [InlineData(0.03, 0, 60, 255)]
        [InlineData(0.12, 255, 60, 0)]
        [InlineData(0.02, 0, 0, 255)]
        [InlineData(0.2, 255, 0, 0)]
        public void StrideWidth_colours_from_blue_at_0_03_to_red_at_0_12(double offset, int r, int g, int b) =>
            Assert.Equal(Color.FromArgb(r, g, b).ToArgb(), Colour(new VisualizeStrideWidth().Set("StrideIndices", 0).Set("PoseLines", Pose)
                .Set("StrideFootPoints", Point3d.Origin, new Point3d(-offset, 0.5, 0), new Point3d(0, 1, 0)).Set("StrideOrientations", Vector3d.YAxis)));

        /// <summary>
        /// Duration is frames / rate: 1/10 = 0.1 s is the red end and 3/10 = 0.3 s the blue end,
        /// both with green 80; 0.05 s and 0.4 s fall outside and turn pure red and pure blue, the
        /// reverse of the other scales.
        /// </summary>
        [Theory]
        [InlineData(1, 10, 255, 80, 0)]
        [InlineData(3, 10, 0, 80, 255)]
        [InlineData(1, 20, 255, 0, 0)]
        [InlineData(4, 10, 0, 0, 255)]
        public void DoubleSupport_colours_from_red_at_0_1_to_blue_at_0_3(int frames, int frameRate, int r, int g, int b) =>
            Assert.Equal(Color.FromArgb(r, g, b).ToArgb(), Colour(new DoubleSupportTimeVisualizer().Set("DoubleSupportFrames", Frames(frames))
                .Set("PoseLines", Pose).Set("FrameRate", frameRate)));

        [Fact]
        public void Velocity_and_width_keep_each_stride_colour_after_a_stride_without_pose_lines()
        {
            // Stride 0 (frame 5) has no pose lines; stride 1 (frame 0) is red in both.
            var velocity = new VisualizeStrideVelocity().SetTree("StrideIndices", [5], [0]).Set("PoseLines", Pose)
                .Set("StrideLengths", 0.5, 2).Set("FrameRate", 1);
            var width = new VisualizeStrideWidth().SetTree("StrideIndices", [5], [0]).Set("PoseLines", Pose).Set("StrideOrientations", Vector3d.YAxis, Vector3d.YAxis)
                .SetTree("StrideFootPoints", [Point3d.Origin, Point3d.Origin, Point3d.Origin], [Point3d.Origin, new Point3d(-0.2, 0.5, 0), new Point3d(0, 1, 0)]);
            // Stride 1's velocity of 2 / 1 s and width of 0.2 are both past the red end; a single
            // colour shows stride 0 drew nothing and stride 1 kept its own values.
            Assert.Equal(Color.Red.ToArgb(), Colour(velocity));
            Assert.Equal(Color.Red.ToArgb(), Colour(width));
        }

        [Fact]
        public void Visualizers_refuse_pose_lines_that_are_not_lines()
        {
            // A point where a line is expected: the error names the actual type, Point.
            var cadence = new VisualizeCadence().Set("StrideIndices", 0).Set("PoseLines", Point3d.Origin);
            Gh.Run(cadence);
            Assert.Equal(new[] { "PoseLines 输入第 {0} 分支中含有非 Line 类型的数据（实际为 Point）。请检查输入！" }, cadence.Errors());
        }
    }
}
