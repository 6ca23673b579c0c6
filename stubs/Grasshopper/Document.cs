// Stand-in for the host's SDK: Grasshopper's document, which holds the components of a definition
// and solves them in order, its editor window and the preview interfaces.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Rhino.Display;
using Rhino.Geometry;

namespace Grasshopper
{
    public static class Instances
    {
        /// <summary>Grasshopper's editor window: a real (hidden) form, made by the document.</summary>
        public static Form DocumentEditor { get; internal set; }
    }
}

namespace Grasshopper.Kernel
{
    public class GH_Document
    {
        /// <summary>The editor belongs to the thread that makes the document, which must pump its messages.</summary>
        public GH_Document()
        {
            if (Instances.DocumentEditor == null || Instances.DocumentEditor.InvokeRequired)
            {
                Instances.DocumentEditor = new Form();
                _ = Instances.DocumentEditor.Handle;
            }
        }

        public List<GH_Component> Objects { get; } = new();

        public event EventHandler SolutionEnd;

        public bool AddObject(GH_Component obj, bool update)
        {
            Objects.Add(obj);
            obj.Document = this;
            obj.AddedToDocument(this);
            obj.Expired = true;
            if (update) NewSolution(false);
            return true;
        }

        public void RemoveObject(GH_Component obj, bool update)
        {
            Objects.Remove(obj);
            obj.Document = null;
            obj.RemovedFromDocument(this);
            if (update) NewSolution(false);
        }

        /// <summary>
        /// Solves, in document order, every expired component and every component wired after
        /// one solved in this solution, then raises SolutionEnd.
        /// </summary>
        public void NewSolution(bool expireAllObjects)
        {
            var solved = new HashSet<IGH_Param>();
            foreach (var obj in Objects.ToList())
            {
                if (!expireAllObjects && !obj.Expired && !obj.Params.Input.Any(param => param.Sources.Any(solved.Contains)))
                    continue;
                obj.Expired = false;
                obj.Solve();
                solved.UnionWith(obj.Params.Output);
            }
            SolutionEnd?.Invoke(this, EventArgs.Empty);
        }
    }

    public interface IGH_PreviewArgs
    {
        DisplayPipeline Display { get; }
    }

    public class GH_PreviewArgs(DisplayPipeline display) : IGH_PreviewArgs
    {
        public DisplayPipeline Display { get; } = display;
    }

    public class GH_PreviewWireArgs(DisplayPipeline pipeline, Color color, int thickness)
    {
        public DisplayPipeline Pipeline { get; } = pipeline;
        public Color Color { get; } = color;
        public int Thickness { get; } = thickness;
    }

    public class GH_PreviewMeshArgs(DisplayPipeline pipeline)
    {
        public DisplayPipeline Pipeline { get; } = pipeline;
    }

    public interface IGH_PreviewObject
    {
        bool Hidden { get; set; }
        bool IsPreviewCapable { get; }
        BoundingBox ClippingBox { get; }
        void DrawViewportWires(IGH_PreviewArgs args);
        void DrawViewportMeshes(IGH_PreviewArgs args);
    }

    public interface IGH_PreviewData
    {
        BoundingBox ClippingBox { get; }
        void DrawViewportWires(GH_PreviewWireArgs args);
        void DrawViewportMeshes(GH_PreviewMeshArgs args);
    }
}
