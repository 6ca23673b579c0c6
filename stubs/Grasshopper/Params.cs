// Stand-in for the host's SDK: Grasshopper's parameters, which collect data from their sources (or
// from what was typed into them) and convert every item to their own kind, as Grasshopper does.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
    public enum GH_ParamAccess
    {
        item,
        list,
        tree
    }

    public interface IGH_Param
    {
        string Name { get; set; }
        string NickName { get; set; }
        string Description { get; set; }
        GH_ParamAccess Access { get; set; }
        bool Optional { get; set; }
        IGH_Structure VolatileData { get; }
        int VolatileDataCount { get; }
        IList<IGH_Param> Sources { get; }
        int SourceCount { get; }
        /// <summary>Wires the output of another object into this parameter.</summary>
        void AddSource(IGH_Param source);
        /// <summary>The values typed into the parameter, used while it has no source.</summary>
        void SetPersistentData(params object[] values);
        void ClearData();
        void CollectData();
        /// <summary>Converts the value to this parameter's kind; false when it cannot.</summary>
        bool AddVolatileData(GH_Path path, object data);
    }

    public abstract class GH_Param<T> : IGH_Param where T : class, IGH_Goo
    {
        protected GH_Structure<T> m_data = new();
        private object[] _persistentData = [];

        protected GH_Param(string name, string nickname, string description, string category, string subcategory, GH_ParamAccess access)
        {
            Name = name;
            NickName = nickname;
            Description = description;
            Category = category;
            SubCategory = subcategory;
            Access = access;
        }

        public string Name { get; set; }
        public string NickName { get; set; }
        public string Description { get; set; }
        public string Category { get; }
        public string SubCategory { get; }
        public GH_ParamAccess Access { get; set; }
        public bool Optional { get; set; }
        public abstract Guid ComponentGuid { get; }
        public virtual GH_Exposure Exposure => GH_Exposure.primary;
        protected virtual Bitmap Icon => null;
        public Bitmap Icon_24x24 => Icon;

        public IGH_Structure VolatileData => m_data;
        public int VolatileDataCount => m_data.DataCount;
        public IList<IGH_Param> Sources { get; } = new List<IGH_Param>();
        public int SourceCount => Sources.Count;

        public void AddSource(IGH_Param source) => Sources.Add(source);
        public void SetPersistentData(params object[] values) => _persistentData = values;
        public void ClearData() => m_data = new GH_Structure<T>();

        public void CollectData()
        {
            ClearData();
            if (Sources.Count == 0)
            {
                foreach (var value in _persistentData)
                    AddVolatileData(new GH_Path(0), value);
            }
            foreach (var data in Sources.Select(source => source.VolatileData))
            {
                foreach (var path in data.Paths)
                {
                    m_data.EnsurePath(path);
                    foreach (var item in data.get_Branch(path))
                        AddVolatileData(path, item);
                }
            }
        }

        public bool AddVolatileData(GH_Path path, object data)
        {
            var goo = Convert(data);
            m_data.EnsurePath(path);
            if (goo != null) m_data.Append(goo, path);
            return goo != null;
        }

        protected virtual T Convert(object data) => GH_Convert.ToGoo(data) as T;

        protected BoundingBox Preview_ComputeClippingBox()
        {
            var box = BoundingBox.Empty;
            foreach (var item in m_data.NonNulls.OfType<IGH_PreviewData>())
                box.Union(item.ClippingBox);
            return box;
        }

        /// <summary>Draws every item that can preview itself, in Grasshopper's default colour.</summary>
        protected void Preview_DrawWires(IGH_PreviewArgs args)
        {
            foreach (var item in m_data.NonNulls.OfType<IGH_PreviewData>())
                item.DrawViewportWires(new GH_PreviewWireArgs(args.Display, Color.FromArgb(150, 0, 0), 2));
        }

        protected void Preview_DrawMeshes(IGH_PreviewArgs args)
        {
            foreach (var item in m_data.NonNulls.OfType<IGH_PreviewData>())
                item.DrawViewportMeshes(new GH_PreviewMeshArgs(args.Display));
        }
    }

    /// <summary>Converts values between the kinds of data that parameters hold.</summary>
    public static class GH_Convert
    {
        /// <summary>Wraps a value in the goo Grasshopper uses for its type.</summary>
        public static IGH_Goo ToGoo(object data) => data switch
        {
            null => null,
            IGH_Goo goo => goo,
            Point3d point => new GH_Point(point),
            Line line => new GH_Line(line),
            int integer => new GH_Integer(integer),
            string text => new GH_String(text),
            Plane plane => new GH_Plane(plane),
            _ => new GH_ObjectWrapper(data)
        };

        /// <summary>
        /// A value, wrapped or not, as the given kind: text from anything, numbers and booleans
        /// from each other and from text, points and vectors from each other and from "x,y,z"
        /// text, a mesh from a cylinder. Any other kind takes only a value already of that kind.
        /// </summary>
        public static bool TryConvert(object data, Type kind, out object result)
        {
            var value = data is IGH_Goo goo ? goo.ScriptVariable() : data;
            result = value;
            if (value == null) return false;
            if (kind.IsInstanceOfType(value)) return true;
            if (kind == typeof(string))
            {
                result = data is IGH_Goo ? data.ToString() : System.Convert.ToString(value, CultureInfo.InvariantCulture);
                return true;
            }
            if (kind.IsPrimitive)
            {
                try
                {
                    var number = value is string text && kind != typeof(bool) ? double.Parse(text, CultureInfo.InvariantCulture) : value;
                    result = System.Convert.ChangeType(number, kind, CultureInfo.InvariantCulture);
                    return true;
                }
                catch (Exception e) when (e is FormatException or InvalidCastException or OverflowException)
                {
                    return false;
                }
            }
            if (kind == typeof(Point3d) || kind == typeof(Vector3d))
            {
                Point3d? point = value switch
                {
                    Point3d p => p,
                    Vector3d v => new Point3d(v),
                    string text => ParsePoint(text),
                    _ => null
                };
                result = kind == typeof(Point3d) ? point : point.HasValue ? new Vector3d(point.Value) : null;
                return point.HasValue;
            }
            if (kind == typeof(Mesh) && value is Cylinder cylinder)
            {
                result = Mesh.CreateFromCylinder(cylinder, 10, 10);
                return true;
            }
            return false;
        }

        /// <summary>Casts as IGH_DataAccess hands a value to a component.</summary>
        public static bool TryCast<Q>(object data, out Q value)
        {
            value = default;
            if (data is Q direct) value = direct;
            else if (TryConvert(data, typeof(Q), out var converted) && converted is Q typed) value = typed;
            else return false;
            return true;
        }

        private static Point3d? ParsePoint(string text)
        {
            var parts = text.Trim().Trim('{', '}').Split(',');
            var numbers = new double[3];
            if (parts.Length != 3) return null;
            for (int i = 0; i < 3; i++)
                if (!double.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out numbers[i])) return null;
            return new Point3d(numbers[0], numbers[1], numbers[2]);
        }
    }
}

namespace Grasshopper.Kernel.Parameters
{
    /// <summary>
    /// The parameter behind every Add…Parameter call of a kind (text, integer, number, boolean,
    /// point, vector, line, plane, mesh; generic and geometry keep whatever they are given).
    /// </summary>
    public class Param_Value : GH_Param<IGH_Goo>, IGH_PreviewObject
    {
        public Param_Value(Type kind, string name, string nickname, string description, GH_ParamAccess access)
            : base(name, nickname, description, "Params", "Primitive", access) => Kind = kind;

        public Type Kind { get; }
        public override Guid ComponentGuid => Guid.Empty;
        public bool Hidden { get; set; }
        public bool IsPreviewCapable => true;
        public BoundingBox ClippingBox => Preview_ComputeClippingBox();

        public void DrawViewportWires(IGH_PreviewArgs args) => Preview_DrawWires(args);
        public void DrawViewportMeshes(IGH_PreviewArgs args) => Preview_DrawMeshes(args);

        protected override IGH_Goo Convert(object data)
        {
            if (Kind == typeof(object)) return GH_Convert.ToGoo(data);
            return GH_Convert.TryConvert(data, Kind, out var value) ? GH_Convert.ToGoo(value) : null;
        }
    }
}
