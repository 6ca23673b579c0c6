/*
 * Checks the plug-in's components inside Grasshopper documents built with Gh. It covers the
 * assembly info; the count, icons and distinct GUIDs of every exported component and parameter;
 * and round trips through each construct and deconstruct pair. Most tests set inputs, solve with
 * Gh.Run and compare outputs by name. The queue test re-solves one component to follow its
 * history, and the preview tests read what the wire and mesh drawing calls produced. Sample bodies
 * come from RhinoDataTests.Body.
 */
using System;
using System.Drawing;
using System.Linq;
using Components;
using Components.Component;
using Components.GHData;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Xunit;

namespace Tests
{
    public class PluginTests
    {
        [Fact]
        public void Plugin_loads_every_component_and_parameter_with_its_icon()
        {
            var info = new ComponentsInfo();
            Assert.Equal("BodyAnalytics", info.Name);
            Assert.Equal(new Guid("2bbe32fd-17d0-4cdd-b973-6a017f4dfbc8"), info.Id);
            Assert.Equal("1.0.0.0", info.AssemblyVersion);
            Assert.Equal(new Size(24, 24), info.Icon.Size);

            // Every public concrete type that derives from GH_Component or implements IGH_Param
            // counts here. The figure of 31 has to change whenever one is added or removed.
            var types = typeof(ComponentsInfo).Assembly.GetExportedTypes()
                .Where(t => !t.IsAbstract && (t.IsSubclassOf(typeof(GH_Component)) || typeof(IGH_Param).IsAssignableFrom(t))).ToList();
            Assert.Equal(31, types.Count);
            // Activator.CreateInstance needs each type to have a public parameterless constructor.
            var objects = types.Select(Activator.CreateInstance).ToList();
            foreach (var obj in objects)
                Assert.Equal(new Size(24, 24), ((Bitmap)obj.GetType().GetProperty("Icon_24x24").GetValue(obj)).Size);
            var guids = objects.Select(obj => (Guid)obj.GetType().GetProperty("ComponentGuid").GetValue(obj));
            // The number of distinct ComponentGuid values equals the number of types, so no two
            // types share one.
            Assert.Equal(types.Count, guids.Distinct().Count());
        }

        [Fact]
        public void DataQueue_keeps_the_last_records_as_one_tree()
        {
            // A RecordCount of 2 keeps at most two records.
            var queue = new DataQueueComponent().Set("Data", "a").Set("RecordCount", 2);
            Gh.Run(queue);
            // Before the queue is full, the newest record is the last one held.
            Assert.Equal("{0;*}", queue.One<string>("NewestPath"));
            // Each ExpireSolution(true) re-solves with the new Data as the next record.
            queue.Set("Data", "b").ExpireSolution(true);
            // After a, then b, then (c, d), with room for two records, a is dropped. b sits in
            // branch {0;0} and c, d in {1;0}.
            queue.Set("Data", "c", "d").ExpireSolution(true);

            var tree = queue.Tree("OutputData");
            Assert.Equal(new[] { "{0;0}", "{1;0}" }, tree.Paths.Select(p => p.ToString()));
            // get_Branch(1) takes the second branch by index, which holds the newest record.
            Assert.Equal(new[] { "c", "d" }, tree.get_Branch(1).Cast<object>().Select(item => item.ToString()));
            // With the queue full, the oldest record is the first branch and the newest is the
            // last.
            Assert.Equal("{0;*}", queue.One<string>("OldestPath"));
            Assert.Equal("{1;*}", queue.One<string>("NewestPath"));
        }

        [Fact]
        public void ConstructBody_then_DeconstructBody_gives_back_the_parts()
        {
            var keypoints = Gh.Points(34);
            // Position and Velocity are given as text in two different forms. The assertions below
            // show that both convert to the point and vector types.
            var construct = new ConstructBody().Set("Id", 7).Set("UniqueObjectId", "u7").Set("ActionState", 1)
                .Set("Position", "{1, 2, 3}").Set("Velocity", "0,1,0")
                .Set("Keypoints", keypoints.Cast<object>().ToArray()).Set("KeypointConfidence", 0.5, 0.25);
            // Deconstruct takes Construct's Body output as its input, so both solve in one Run.
            var deconstruct = new DeconstructBody().Wire("Body", construct, "Body");
            Gh.Run(construct, deconstruct);

            Assert.Equal(7, deconstruct.One<int>("Id"));
            Assert.Equal("u7", deconstruct.One<string>("UniqueObjectId"));
            Assert.Equal(1, deconstruct.One<int>("ActionState"));
            Assert.Equal(new Point3d(1, 2, 3), deconstruct.One<Point3d>("Position"));
            Assert.Equal(new Vector3d(0, 1, 0), deconstruct.One<Vector3d>("Velocity"));
            // Keypoints come back in the same order they were given.
            Assert.Equal(keypoints.Cast<object>(), deconstruct.Out("Keypoints"));
            Assert.Equal(new object[] { 0.5, 0.25 }, deconstruct.Out("KeypointConfidence"));
        }

        [Fact]
        public void GeneralBody_deconstructs_and_constructs_again()
        {
            var general = new GeneralBody().Set("Body", new GHBody(RhinoDataTests.Body(1)), new GHBody(RhinoDataTests.Body(2)));
            var deconstruct = new DeconstructGeneralBody().Wire("GeneralBody", general, "GeneralBody");
            var construct = new ConstructGeneralBody();
            // Each input of ConstructGeneralBody is wired to the deconstruct output with the same
            // name, so the rebuilt bodies should match the originals.
            foreach (var part in construct.Params.Input) construct.Wire(part.Name, deconstruct, part.Name);
            Gh.Run(general, deconstruct, construct);

            // One solution a body: item outputs line up, the list output gets a branch a body.
            Assert.Equal(new object[] { 1, 2 }, deconstruct.Out("Id"));
            Assert.Equal(new Line(1, 0.5, 0, 1, 0.5, 2), deconstruct.Out("CenterAxis")[1]);
            Assert.Equal(0.2, (double)deconstruct.Out("Radius")[0], 6);
            // BoundingBox is a list output, so each of the two bodies gets its own branch of eight
            // points.
            Assert.Equal(new[] { 8, 8 }, deconstruct.Tree("BoundingBox").Paths.Select(p => deconstruct.Tree("BoundingBox").get_Branch(p).Count));
            var rebuilt = construct.Out("GeneralBody").Cast<RhinoData.RhinoGeneralBody>().ToList();
            Assert.Equal(new[] { 1, 2 }, rebuilt.Select(body => body.Id));
            Assert.Equal(new Vector3d(1, 0, 0), rebuilt[0].Orientation);
            // Rebuilt values match the source bodies; here the first body's orientation and the
            // second body's column height are checked.
            Assert.Equal(1.8, rebuilt[1].BoundingColumn.TotalHeight, 6);
        }

        [Fact]
        public void MacroBody_deconstructs_and_ConstructMacroBody_keeps_the_root_orientation()
        {
            var macro = new MacroBody().Set("Body", new GHBody(RhinoDataTests.Body(3)));
            var deconstruct = new DeconstructMacroBody().Wire("MacroBody", macro, "MacroBody");
            // Quaternion (0, 0, 0.6, 0.8) is not the identity, so a component that dropped it
            // would fail the check.
            var root = new Quaternion(0, 0, 0.6, 0.8);
            var construct = new ConstructMacroBody().Set("Id", 5).Set("UniqueObjectId", "m5").Set("Keypoints", Gh.Points(2).Cast<object>().ToArray())
                .Set("LocalPositionPerJoint", new Point3d(1, 0, 0)).Set("LocalOrientationPerJoint", Quaternion.Identity).Set("GlobalRootOrientation", root);
            // again reads back what ConstructMacroBody built, which tests the construct side.
            var again = new DeconstructMacroBody().Wire("MacroBody", construct, "MacroBody");
            // An empty GHMacroBody holds no body.
            var empty = new DeconstructMacroBody().Set("MacroBody", new GHMacroBody());
            Gh.Run(macro, deconstruct, construct, again, empty);

            // The deconstructed keypoints match the sample body's keypoints, in order.
            Assert.Equal(RhinoDataTests.Body(3).Keypoints.Cast<object>(), deconstruct.Out("Keypoints"));
            Assert.Equal(5, again.One<int>("Id"));
            Assert.Equal(root, again.One<Quaternion>("GlobalRootOrientation"));
            Assert.Equal(new object[] { Quaternion.Identity }, again.Out("LocalOrientationPerJoint"));
            // A wrapper without a body is skipped.
            Assert.Empty(empty.Errors());
            Assert.Empty(empty.Out("Id"));
        }

        [Fact]
        public void ConstructKeypoints_orders_34_points_that_the_deconstructors_name()
        {
            var points = Gh.Points(38);
            var construct = new ConstructKeypoints();
            // Inputs are set by index, so input i gets points[i]. Only the first 34 of the 38
            // points are used here.
            for (int i = 0; i < 34; i++) construct.Params.Input[i].SetPersistentData(points[i]);
            var d34 = new DeconstructKeypoints34().Wire("Keypoints", construct, "Keypoints");
            // The 18- and 38-point deconstructors take plain lists of the right length instead of
            // ConstructKeypoints' output.
            var d18 = new DeconstructKeypoints18().Set("Keypoints", points.Take(18).Cast<object>().ToArray());
            var d38 = new DeconstructKeypoints38().Set("Keypoints", points.Cast<object>().ToArray());
            Gh.Run(construct, d34, d18, d38);

            Assert.Equal(points.Take(34).Cast<object>(), construct.Out("Keypoints"));
            // Because every point differs, matching points[26] shows that HEAD reads index 26.
            // Likewise, RIGHT_HEEL reads 33, LeftEar 17 and RightHandPinky1 37.
            Assert.Equal(points[26], d34.One<Point3d>("HEAD"));
            Assert.Equal(points[33], d34.One<Point3d>("RIGHT_HEEL"));
            Assert.Equal(points[17], d18.One<Point3d>("LeftEar"));
            Assert.Equal(points[37], d38.One<Point3d>("RightHandPinky1"));
        }

        [Fact]
        public void ConstructKeypoints_reports_the_missing_point()
        {
            var construct = new ConstructKeypoints();
            for (int i = 0; i < 34; i++)
                if (i != 5) construct.Params.Input[i].SetPersistentData(new Point3d(i, 0, 0));
            Gh.Run(construct);
            // The error names the empty index, and the component outputs no keypoints.
            Assert.Equal(new[] { "Failed to retrieve point at index 5" }, construct.Errors());
            Assert.Empty(construct.Out("Keypoints"));
        }

        [Fact]
        public void Body_previews_draw_the_skeleton_and_the_general_box_arrow_and_column()
        {
            var body = RhinoDataTests.Body(1);
            var construct = new ConstructBody().Set("Id", 1).Set("UniqueObjectId", "u").Set("ActionState", 0)
                .Set("Position", Point3d.Origin).Set("Velocity", Vector3d.XAxis).Set("Keypoints", body.Keypoints.Cast<object>().ToArray());
            var general = new GeneralBody().Set("Body", new GHBody(body));
            Gh.Run(construct, general);

            var skeleton = construct.Preview();
            // 33 line segments join the 34 keypoints, and each keypoint is also drawn as its own
            // point.
            Assert.Equal(33, ((Line[])skeleton.Single(d => d.Kind == "Lines").Geometry).Length);
            Assert.Equal(34, skeleton.Count(d => d.Kind == "Point"));
            // The clipping box must contain every keypoint, or the viewport could clip parts of
            // the skeleton.
            Assert.True(body.Keypoints.All(point => construct.ClippingBox.Contains(point)));

            var drawn = general.Preview();
            // Twelve lines are drawn for the box, and the arrow runs from (1,0,0) to (1.5,0,0).
            Assert.Equal(12, ((Line[])drawn.Single(d => d.Kind == "Lines").Geometry).Length);
            Assert.Equal(new Line(1, 0, 0, 1.5, 0, 0), (Line)drawn.Single(d => d.Kind == "Arrow").Geometry);
            var meshes = drawn.Where(d => d.Kind == "Mesh").Select(d => (Mesh)d.Geometry).ToList();
            // Two meshes in draw order, one with 6 faces and then one with 144. Both are drawn at
            // alpha 100, green first, then blue.
            Assert.Equal(new[] { 6, 144 }, meshes.Select(m => m.Faces.Count));
            Assert.Equal(new[] { Color.FromArgb(100, 0, 255, 0), Color.FromArgb(100, 0, 0, 255) }, drawn.Where(d => d.Kind == "Mesh").Select(d => d.Color));
            // Every vertex of the second mesh lies 0.2 from the vertical line through (1, 0.5), so
            // it is a column of radius 0.2 around that line.
            Assert.True(meshes[1].Vertices.All(v => Math.Abs(new Point3d(v.X, v.Y, 0).DistanceTo(new Point3d(1, 0.5, 0)) - 0.2) < 1e-6));
        }

        [Fact]
        public void Components_draw_their_own_input_points()
        {
            var macro = new DeconstructMacroBody().Set("MacroBody", new GHMacroBody(new RhinoData.RhinoMacroBody(RhinoDataTests.Body(1))));
            var keypoints = new DeconstructKeypoints34().Set("Keypoints", Gh.Points(34).Cast<object>().ToArray());
            Gh.Run(macro, keypoints);

            // Each component previews just its 34 input points: gray for the macro body and dark
            // gray for the keypoints.
            Assert.Equal(Enumerable.Repeat(("Point", Color.Gray), 34), macro.Preview().Select(d => (d.Kind, d.Color)));
            Assert.Equal(Enumerable.Repeat(("Point", Color.DarkGray), 34), keypoints.Preview().Select(d => (d.Kind, d.Color)));
        }
    }
}
