// Stand-in for the host's SDK: Grasshopper's component, as Grasshopper runs it: it registers its
// parameters, collects data into its inputs, calls SolveInstance once per item (longest list),
// keeps what SolveInstance sets on its outputs and draws its outputs as its preview.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
    /// <summary>
    /// Only three levels here; Grasshopper's exposure also has quarternary to septenary, hidden and
    /// obscure.
    /// </summary>
    public enum GH_Exposure
    {
        primary,
        secondary,
        tertiary
    }

    /// <summary>
    /// Grasshopper also has a Blank level, which this stub lacks.
    /// </summary>
    public enum GH_RuntimeMessageLevel
    {
        Remark,
        Warning,
        Error
    }

    public abstract class GH_AssemblyInfo
    {
        public virtual string Name => null;
        public virtual Bitmap Icon => null;
        public virtual string Description => null;
        public virtual Guid Id => Guid.Empty;
        public virtual string AuthorName => null;
        public virtual string AuthorContact => null;
        public virtual string AssemblyVersion => null;
    }

    public class GH_ComponentParamServer
    {
        public List<IGH_Param> Input { get; } = new();
        public List<IGH_Param> Output { get; } = new();
    }

    public abstract class GH_ParamManager
    {
        private readonly List<IGH_Param> _params;

        internal GH_ParamManager(List<IGH_Param> parameters) => _params = parameters;

        public IGH_Param this[int index] => _params[index];

        public int AddParameter(IGH_Param parameter, string name, string nickname, string description, GH_ParamAccess access)
        {
            parameter.Name = name;
            parameter.NickName = nickname;
            parameter.Description = description;
            parameter.Access = access;
            _params.Add(parameter);
            return _params.Count - 1;
        }

        private int Add<TKind>(string name, string nickname, string description, GH_ParamAccess access, params object[] defaultValue)
        {
            // Every kind gets this one generic parameter, whereas Grasshopper makes a typed class
            // per kind, such as Param_String or Param_Integer.
            var parameter = new Param_Value(typeof(TKind), name, nickname, description, access);
            parameter.SetPersistentData(defaultValue);
            return AddParameter(parameter, name, nickname, description, access);
        }

        public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access) => Add<string>(name, nickname, description, access);
        public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access, string @default) => Add<string>(name, nickname, description, access, @default);
        public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access) => Add<int>(name, nickname, description, access);
        public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access, int @default) => Add<int>(name, nickname, description, access, @default);
        /// <summary>
        /// Only the overload with a default exists here; Grasshopper also offers one without.
        /// </summary>
        public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access, bool @default) => Add<bool>(name, nickname, description, access, @default);
        public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access) => Add<double>(name, nickname, description, access);
        public int AddPointParameter(string name, string nickname, string description, GH_ParamAccess access) => Add<Point3d>(name, nickname, description, access);
        public int AddVectorParameter(string name, string nickname, string description, GH_ParamAccess access) => Add<Vector3d>(name, nickname, description, access);
        public int AddLineParameter(string name, string nickname, string description, GH_ParamAccess access) => Add<Line>(name, nickname, description, access);
        public int AddPlaneParameter(string name, string nickname, string description, GH_ParamAccess access) => Add<Plane>(name, nickname, description, access);
        public int AddMeshParameter(string name, string nickname, string description, GH_ParamAccess access) => Add<Mesh>(name, nickname, description, access);
        public int AddGeometryParameter(string name, string nickname, string description, GH_ParamAccess access) => Add<object>(name, nickname, description, access);
        public int AddGenericParameter(string name, string nickname, string description, GH_ParamAccess access) => Add<object>(name, nickname, description, access);
    }

    public abstract class GH_Component : IGH_PreviewObject
    {
        private readonly List<(GH_RuntimeMessageLevel Level, string Text)> _messages = new();

        protected GH_Component(string name, string nickname, string description, string category, string subCategory)
        {
            Name = name;
            NickName = nickname;
            Description = description;
            Category = category;
            SubCategory = subCategory;
            RegisterInputParams(new GH_InputParamManager(Params.Input));
            RegisterOutputParams(new GH_OutputParamManager(Params.Output));
        }

        public class GH_InputParamManager : GH_ParamManager
        {
            internal GH_InputParamManager(List<IGH_Param> parameters) : base(parameters) { }
        }

        public class GH_OutputParamManager : GH_ParamManager
        {
            internal GH_OutputParamManager(List<IGH_Param> parameters) : base(parameters) { }
        }

        public string Name { get; set; }
        public string NickName { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
        public string SubCategory { get; set; }
        public string Message { get; set; }
        public GH_ComponentParamServer Params { get; } = new();
        public abstract Guid ComponentGuid { get; }
        public virtual GH_Exposure Exposure => GH_Exposure.primary;
        protected virtual Bitmap Icon => null;
        public Bitmap Icon_24x24 => Icon;

        protected abstract void RegisterInputParams(GH_InputParamManager pManager);
        protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);
        protected abstract void SolveInstance(IGH_DataAccess DA);

        public void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text) => _messages.Add((level, text));

        public IList<string> RuntimeMessages(GH_RuntimeMessageLevel level) =>
            _messages.Where(message => message.Level == level).Select(message => message.Text).ToList();

        internal GH_Document Document { get; set; }
        internal bool Expired { get; set; }

        /// <summary>Expires this component; with recompute, its document solves it and everything after it.</summary>
        public void ExpireSolution(bool recompute)
        {
            // Only this component is flagged. Components after it are solved through the
            // document's wiring, rather than being expired here as Grasshopper does.
            Expired = true;
            if (recompute) Document?.NewSolution(false);
        }

        public virtual void AddedToDocument(GH_Document document)
        {
        }

        public virtual void RemovedFromDocument(GH_Document document)
        {
        }

        /// <summary>
        /// One solution: inputs collect their data, then SolveInstance runs once per item of the
        /// longest item input (or per branch of the longest list input). An exception becomes an
        /// Error message of this component.
        /// </summary>
        internal void Solve()
        {
            _messages.Clear();
            Params.Input.ForEach(param => param.CollectData());
            Params.Output.ForEach(param => param.ClearData());
            // SolveInstance runs at least once even when an input has no data. Grasshopper instead
            // skips solving and warns when a required input failed to collect data.
            var iterations = Math.Max(1, Params.Input
                .Select(param => param.Access == GH_ParamAccess.item ? param.VolatileDataCount
                    : param.Access == GH_ParamAccess.list ? param.VolatileData.PathCount : 1)
                .DefaultIfEmpty(1).Max());
            var access = new GH_StructureIterator(this, iterations > 1);
            for (access.Iteration = 0; access.Iteration < iterations; access.Iteration++)
            {
                try
                {
                    SolveInstance(access);
                }
                catch (Exception e)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, e.Message);
                    return;
                }
            }
        }

        public bool Hidden { get; set; }
        public virtual bool IsPreviewCapable => true;

        public virtual BoundingBox ClippingBox
        {
            get
            {
                var box = BoundingBox.Empty;
                foreach (var output in Params.Output.OfType<IGH_PreviewObject>())
                    box.Union(output.ClippingBox);
                return box;
            }
        }

        public virtual void DrawViewportWires(IGH_PreviewArgs args)
        {
            foreach (var output in Params.Output.OfType<IGH_PreviewObject>())
                output.DrawViewportWires(args);
        }

        public virtual void DrawViewportMeshes(IGH_PreviewArgs args)
        {
            foreach (var output in Params.Output.OfType<IGH_PreviewObject>())
                output.DrawViewportMeshes(args);
        }
    }

    public interface IGH_DataAccess
    {
        bool GetData<T>(int index, ref T destination);
        bool GetData<T>(string name, ref T destination);
        bool GetDataList<T>(int index, List<T> list);
        bool GetDataList<T>(string name, List<T> list);
        bool GetDataTree<T>(int index, out GH_Structure<T> tree) where T : IGH_Goo;
        bool SetData(int paramIndex, object data);
        bool SetData(string paramName, object data);
        bool SetDataList(int paramIndex, IEnumerable data);
        bool SetDataList(string paramName, IEnumerable data);
        bool SetDataTree(int paramIndex, IGH_Structure tree);
    }

    /// <summary>
    /// What one SolveInstance call sees: an item input gives its item for this iteration (the last
    /// one once it runs out), a list input its branch, a tree input everything. Item outputs fill
    /// branch {0}; list outputs get branch {iteration} when there is more than one iteration.
    /// </summary>
    internal class GH_StructureIterator(GH_Component component, bool branchPerIteration) : IGH_DataAccess
    {
        internal int Iteration;

        private IList Items(int index)
        {
            var param = component.Params.Input[index];
            var data = param.VolatileData;
            if (param.Access == GH_ParamAccess.list)
                return data.PathCount == 0 ? new IGH_Goo[0] : data.get_Branch(Math.Min(Iteration, data.PathCount - 1));
            // An item input is flattened across all its branches and indexed by iteration, so
            // branch structure does not pair items as it does in Grasshopper.
            var all = data.AllData(false).ToList();
            return all.Count == 0 ? all : new[] { all[Math.Min(Iteration, all.Count - 1)] };
        }

        private int Input(string name) => component.Params.Input.FindIndex(param => param.Name == name);
        private int Output(string name) => component.Params.Output.FindIndex(param => param.Name == name);

        public bool GetData<T>(int index, ref T destination)
        {
            var items = Items(index);
            if (items.Count == 0 || !GH_Convert.TryCast(items[0], out T value)) return false;
            destination = value;
            return true;
        }

        public bool GetData<T>(string name, ref T destination) => GetData(Input(name), ref destination);

        public bool GetDataList<T>(int index, List<T> list)
        {
            var items = Items(index);
            foreach (var item in items)
            {
                if (!GH_Convert.TryCast(item, out T value)) return false;
                list.Add(value);
            }
            return items.Count > 0;
        }

        public bool GetDataList<T>(string name, List<T> list) => GetDataList(Input(name), list);

        public bool GetDataTree<T>(int index, out GH_Structure<T> tree) where T : IGH_Goo
        {
            var data = component.Params.Input[index].VolatileData;
            tree = new GH_Structure<T>();
            foreach (var path in data.Paths)
                tree.EnsurePath(path).AddRange(data.get_Branch(path).OfType<T>());
            return !data.IsEmpty;
        }

        private GH_Path OutputPath(int paramIndex) =>
            new GH_Path(branchPerIteration && component.Params.Output[paramIndex].Access == GH_ParamAccess.list ? Iteration : 0);

        public bool SetData(int paramIndex, object data) =>
            component.Params.Output[paramIndex].AddVolatileData(OutputPath(paramIndex), data);

        public bool SetData(string paramName, object data) => SetData(Output(paramName), data);

        public bool SetDataList(int paramIndex, IEnumerable data)
        {
            if (data == null) return false;
            foreach (var item in data)
                component.Params.Output[paramIndex].AddVolatileData(OutputPath(paramIndex), item);
            return true;
        }

        public bool SetDataList(string paramName, IEnumerable data) => SetDataList(Output(paramName), data);

        public bool SetDataTree(int paramIndex, IGH_Structure tree)
        {
            foreach (var path in tree.Paths)
                foreach (var item in tree.get_Branch(path).Cast<object>().DefaultIfEmpty())
                    component.Params.Output[paramIndex].AddVolatileData(path, item);
            return true;
        }
    }
}
