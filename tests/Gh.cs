/*
 * Extension helpers that let tests build, wire and solve Grasshopper components in code, then read
 * back their outputs, runtime messages and preview drawing. A test sets inputs by parameter name
 * with Set, SetTree or Wire, solves with Run, and reads results with Out, One or Tree. Until pumps
 * Windows messages for results that arrive on a timer. The remaining helpers supply shared
 * fixtures: the recording path, temporary files, point lists, a German culture and a
 * point-distance check.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Rhino.Display;
using Rhino.Geometry;
using Xunit;

namespace Tests
{
    /// <summary>Runs the plug-in's components as Grasshopper joins them, through the host stand-in.</summary>
    internal static class Gh
    {
        /// <summary>
        /// Resolved next to the test binaries, so the recording file has to sit in the output
        /// folder.
        /// </summary>
        public static string Recording => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "recording.csv");

        public static GH_Document Run(params GH_Component[] components)
        {
            var document = new GH_Document();
            foreach (var component in components) document.AddObject(component, false);
            // Solving with expireAllObjects set to true computes every added component before
            // returning.
            document.NewSolution(true);
            return document;
        }

        public static T Set<T>(this T component, string input, params object[] values) where T : GH_Component
        {
            // Single throws if no input, or more than one, has that name. The values become
            // persistent data, as if typed into the component.
            component.Params.Input.Single(p => p.Name == input).SetPersistentData(values);
            return component;
        }

        public static T Wire<T>(this T component, string input, GH_Component source, string output) where T : GH_Component
        {
            component.Params.Input.Single(p => p.Name == input).AddSource(source.Params.Output.Single(p => p.Name == output));
            return component;
        }

        /// <summary>Wires in a tree with one branch a list, {0}, {1}, …</summary>
        public static T SetTree<T>(this T component, string input, params object[][] branches) where T : GH_Component
        {
            // A tree-access parameter that belongs to no document serves as the source, and its
            // volatile data is the tree.
            var source = new Param_Value(typeof(object), input, input, "", GH_ParamAccess.tree);
            for (int i = 0; i < branches.Length; i++)
                foreach (var item in branches[i]) source.AddVolatileData(new GH_Path(i), item);
            component.Params.Input.Single(p => p.Name == input).AddSource(source);
            return component;
        }

        public static IGH_Structure Tree(this GH_Component component, string output) =>
            component.Params.Output.Single(p => p.Name == output).VolatileData;

        /// <summary>
        /// AllData(true) skips null items across all branches. ScriptVariable turns each goo into
        /// its plain value, such as a Point3d or a string.
        /// </summary>
        public static List<object> Out(this GH_Component component, string output) =>
            component.Tree(output).AllData(true).Select(goo => goo.ScriptVariable()).ToList();

        /// <summary>
        /// Fails unless the output holds exactly one item, then casts that item.
        /// </summary>
        public static T One<T>(this GH_Component component, string output) => (T)Assert.Single(component.Out(output));

        public static string Status(this GH_Component component) => component.One<string>("Status");

        public static IList<string> Errors(this GH_Component component) => component.RuntimeMessages(GH_RuntimeMessageLevel.Error);

        public static List<(string Kind, object Geometry, Color Color)> Preview(this IGH_PreviewObject preview)
        {
            var pipeline = new DisplayPipeline();
            preview.DrawViewportWires(new GH_PreviewArgs(pipeline));
            preview.DrawViewportMeshes(new GH_PreviewArgs(pipeline));
            // Wires are drawn before meshes, so their entries come first in the returned list.
            return pipeline.Drawn;
        }

        /// <summary>Pumps the editor's messages (Receive's timer invokes on it) until the condition holds.</summary>
        public static void Until(Func<bool> condition)
        {
            // A 15-second limit keeps a failing condition from hanging the test run.
            var end = DateTime.Now.AddSeconds(15);
            while (!condition() && DateTime.Now < end)
            {
                // Handling pending messages lets queued work run between checks. The short sleep
                // keeps the loop from spinning.
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            // The condition is checked once more, so a timeout fails the test instead of returning
            // quietly.
            Assert.True(condition());
        }

        /// <summary>Runs the action on a machine whose culture writes decimal commas and groups with dots.</summary>
        public static void InGermanCulture(Action action)
        {
            var culture = CultureInfo.CurrentCulture;
            // The previous culture is restored in finally, even if the action throws.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try { action(); }
            finally { CultureInfo.CurrentCulture = culture; }
        }

        public static string Temp(string name, string content)
        {
            // A new GUID-named folder for each call keeps files from different tests apart.
            var folder = Path.Combine(Path.GetTempPath(), "plugin-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, name);
            File.WriteAllText(path, content);
            return path;
        }

        /// <summary>
        /// Point i is (i, 2i, 3), so every point differs and an index mix-up shows in the results.
        /// </summary>
        public static List<Point3d> Points(int count) => Enumerable.Range(0, count).Select(i => new Point3d(i, 2 * i, 3)).ToList();

        public static void Near(Point3d expected, Point3d actual, double tolerance = 1e-5) =>
            Assert.True(expected.DistanceTo(actual) < tolerance, $"expected {expected}, got {actual}");
    }
}
