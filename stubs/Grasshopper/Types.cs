// Stand-in for the host's SDK: Grasshopper's data types (goo), the wrappers that carry every value
// between parameters.
using System;
using System.Globalization;
using Grasshopper.Kernel;
using Rhino.Display;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    /// <summary>
    /// Narrower than Grasshopper's IGH_Goo, which also has CastFrom and serialization members; goo
    /// here can only be cast out of, not into.
    /// </summary>
    public interface IGH_Goo
    {
        bool IsValid { get; }
        string TypeName { get; }
        string TypeDescription { get; }
        IGH_Goo Duplicate();
        bool CastTo<Q>(ref Q target);
        /// <summary>The value itself, as a script would see it.</summary>
        object ScriptVariable();
    }

    /// <summary>
    /// Empty here, while Grasshopper's IGH_GeometricGoo also requires a bounding box, transforms
    /// and morphs.
    /// </summary>
    public interface IGH_GeometricGoo : IGH_Goo
    {
    }

    public abstract class GH_Goo<T> : IGH_Goo
    {
        protected T m_value;

        protected GH_Goo()
        {
        }

        protected GH_Goo(T internal_data) => m_value = internal_data;

        protected GH_Goo(GH_Goo<T> other) => m_value = other.m_value;

        public virtual T Value
        {
            get => m_value;
            set => m_value = value;
        }

        public virtual bool IsValid => m_value != null;
        public abstract string TypeName { get; }
        public virtual string TypeDescription => TypeName;
        public virtual IGH_Goo Duplicate() => (IGH_Goo)MemberwiseClone();
        public override string ToString() => Convert.ToString(m_value, CultureInfo.InvariantCulture);
        public object ScriptVariable() => m_value;

        /// <summary>Succeeds only when the value already is of the asked type.</summary>
        public virtual bool CastTo<Q>(ref Q target)
        {
            if (m_value is not Q value) return false;
            target = value;
            return true;
        }
    }

    public class GH_Integer(int value) : GH_Goo<int>(value)
    {
        public override string TypeName => "Integer";
    }

    public class GH_String(string value) : GH_Goo<string>(value)
    {
        public override string TypeName => "Text";
    }

    /// <summary>
    /// Unlike Grasshopper's GH_Plane, this one is not IGH_PreviewData, so parameter previews skip
    /// planes instead of drawing them.
    /// </summary>
    public class GH_Plane(Plane value) : GH_Goo<Plane>(value), IGH_GeometricGoo
    {
        public override string TypeName => "Plane";
        public override string ToString() => FormattableString.Invariant(
            $"Plane(O:{GH_Point.Format(Value.Origin)} Z:{GH_Point.Format((Point3d)Value.ZAxis)})");
    }

    /// <summary>Any value that has no goo type of its own here.</summary>
    public class GH_ObjectWrapper(object value) : GH_Goo<object>(value)
    {
        public override string TypeName => m_value?.GetType().Name ?? "Null";
    }

    public class GH_Point(Point3d value) : GH_Goo<Point3d>(value), IGH_GeometricGoo, IGH_PreviewData
    {
        public override string TypeName => "Point";
        public override string ToString() => Format(Value);
        public BoundingBox ClippingBox => new BoundingBox(Value, Value);
        public void DrawViewportWires(GH_PreviewWireArgs args) => args.Pipeline.DrawPoint(Value, PointStyle.Simple, 3, args.Color);
        public void DrawViewportMeshes(GH_PreviewMeshArgs args) { }

        /// <summary>The text form of a point, "{x, y, z}".</summary>
        internal static string Format(Point3d point) => FormattableString.Invariant($"{{{point.X}, {point.Y}, {point.Z}}}");
    }

    public class GH_Line(Line value) : GH_Goo<Line>(value), IGH_GeometricGoo, IGH_PreviewData
    {
        public override string TypeName => "Line";
        public override string ToString() => $"{GH_Point.Format(Value.From)} → {GH_Point.Format(Value.To)}";
        public BoundingBox ClippingBox => Value.BoundingBox;
        public void DrawViewportWires(GH_PreviewWireArgs args) => args.Pipeline.DrawLine(Value, args.Color, args.Thickness);
        public void DrawViewportMeshes(GH_PreviewMeshArgs args) { }
    }
}
