// Stand-in for the host's SDK: Grasshopper's data trees, branches of goo under paths such as {0;1}.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel.Types;

namespace Grasshopper.Kernel.Data
{
    public class GH_Path(params int[] indices)
    {
        public int[] Indices { get; } = indices;

        public GH_Path PrependElement(int element) => new GH_Path(new[] { element }.Concat(Indices).ToArray());

        public override string ToString() => "{" + string.Join(";", Indices) + "}";
        public override bool Equals(object obj) => obj is GH_Path path && Indices.SequenceEqual(path.Indices);
        public override int GetHashCode() => ToString().GetHashCode();
    }

    public interface IGH_Structure
    {
        IList<GH_Path> Paths { get; }
        int PathCount { get; }
        int DataCount { get; }
        bool IsEmpty { get; }
        IList get_Branch(int index);
        IList get_Branch(GH_Path path);
        IEnumerable<IGH_Goo> AllData(bool skipNulls);
    }

    /// <summary>Branches keep the order in which their paths were first used.</summary>
    public class GH_Structure<T> : IGH_Structure where T : IGH_Goo
    {
        /// <summary>
        /// Paths stay in the order they were added, whereas Grasshopper's structure keeps its paths
        /// sorted.
        /// </summary>
        private readonly List<GH_Path> _paths = new();
        private readonly List<List<T>> _branches = new();

        public IList<GH_Path> Paths => _paths;
        public IList<List<T>> Branches => _branches;
        public int PathCount => _paths.Count;
        public int DataCount => _branches.Sum(branch => branch.Count);
        public bool IsEmpty => DataCount == 0;
        public IEnumerable<T> NonNulls => _branches.SelectMany(branch => branch).Where(item => item != null);

        public GH_Path get_Path(int index) => _paths[index];
        public List<T> get_Branch(int index) => _branches[index];
        public List<T> get_Branch(GH_Path path) => PathExists(path) ? _branches[_paths.IndexOf(path)] : null;
        public List<T> this[GH_Path path] => get_Branch(path);
        public T get_DataItem(GH_Path path, int index) => get_Branch(path)[index];
        public bool PathExists(GH_Path path) => _paths.Contains(path);

        public List<T> EnsurePath(GH_Path path)
        {
            if (!PathExists(path))
            {
                _paths.Add(path);
                _branches.Add(new List<T>());
            }
            return get_Branch(path);
        }

        public void Append(T data, GH_Path path) => EnsurePath(path).Add(data);

        public IEnumerable<IGH_Goo> AllData(bool skipNulls) =>
            _branches.SelectMany(branch => branch).Cast<IGH_Goo>().Where(item => !skipNulls || item != null);

        IList IGH_Structure.get_Branch(int index) => get_Branch(index);
        IList IGH_Structure.get_Branch(GH_Path path) => get_Branch(path);
    }
}
