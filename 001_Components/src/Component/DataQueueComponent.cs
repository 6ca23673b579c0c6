/*
 * Keeps a rolling history of its input tree across solutions and outputs every retained snapshot
 * as one tree. Each SolveInstance copies the incoming tree into the _dataQueue field, drops the
 * oldest snapshots beyond RecordCount, and rebuilds the output by prefixing every path with the
 * snapshot's queue position, with 0 being the oldest. Because the queue lives on the component
 * instance, it grows by one snapshot per solution until the limit is reached.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

namespace Components.Component
{
    /// <summary>
    /// 使用 GH_Structure 实现的队列组件
    /// </summary>
    public class DataQueueComponent : GH_Component
    {
        /// <summary>
        /// Holds snapshots oldest first and is shared by every SolveInstance call. It is only
        /// trimmed by the RecordCount loop and is never emptied.
        /// </summary>
        private Queue<IGH_Structure> _dataQueue = new Queue<IGH_Structure>();

        public DataQueueComponent()
            : base("DataQueue", "DQ", "接受输入数据并缓存指定数量的记录，输出为树形结构", "BodyAnalytics", "Data")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddGenericParameter("Data", "D", "输入数据，支持任何树形结构", GH_ParamAccess.tree);
            pManager.AddIntegerParameter("RecordCount", "RC", "记录的数量", GH_ParamAccess.item, 10);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddGenericParameter("OutputData", "OD", "缓存的数据，刻意用path的第一个序号进行索引。比如最早的数据保存在{0；*}路径，最新的数据保存在{ RecordCount-1 ；*}路径。", GH_ParamAccess.tree);
            pManager.AddTextParameter("OldestPath", "OP", "最早一项的路径 {0;*}", GH_ParamAccess.item);
            pManager.AddTextParameter("NewestPath", "NP", "最新一项的路径 {RecordCount-1;*}", GH_ParamAccess.item);
        }

        // 深拷贝方法
        private GH_Structure<IGH_Goo> CloneStructure(GH_Structure<IGH_Goo> original)
        {
            var clonedTree = new GH_Structure<IGH_Goo>();

            // Paths are kept as they are. Items that are not IGH_Goo, including nulls, are
            // skipped, and a branch with no items is not recreated because Append is only called
            // per item.
            for (int pathIndex = 0; pathIndex < original.PathCount; pathIndex++)
            {
                var path = original.get_Path(pathIndex);
                foreach (object original_data in original.get_Branch(pathIndex))
                {
                    var item = original_data as IGH_Goo;
                    if (item != null)
                    {
                        clonedTree.Append(item.Duplicate(), path);
                    }
                }
            }

            return clonedTree;
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // 获取输入的树形结构
            GH_Structure<IGH_Goo> inputTree = null;
            int recordCount = 10;

            if (!DA.GetDataTree(0, out inputTree)) return;
            if (!DA.GetData(1, ref recordCount)) return;

            // 确保至少保留1条记录
            recordCount = Math.Max(1, recordCount);

            // 将输入的树形结构添加到队列中
            _dataQueue.Enqueue(CloneStructure(inputTree));
            // With RecordCount 3 and three snapshots held, the new snapshot makes four, and one
            // dequeue brings the count back to three. Lowering RecordCount from 10 to 4 after ten
            // solutions dequeues seven at once.
            while (_dataQueue.Count > recordCount)
            {
                _dataQueue.Dequeue();
            }

            // 将 GH_Structure队列保存到单一的树中
            var combinedTree = new GH_Structure<IGH_Goo>();

            int index = 0;
            string oldestPath = null; // 用于保存最早一项的路径
            string newestPath = null; // 用于保存最新一项的路径

            // 遍历队列中的数据
            foreach (var structure in _dataQueue)
            {
                // The snapshot index becomes the first path element. Path {0;2} in the oldest
                // snapshot turns into {0;0;2}, and the same path in the second snapshot becomes
                // {1;0;2}.
                foreach (var path in structure.Paths)
                {
                    var branch = structure.get_Branch(path);

                    // 在路径中插入新的索引
                    var newPath = path.PrependElement(index);

                    foreach (var item in branch)
                    {
                        var item_goo = item as IGH_Goo;
                        if (item_goo != null)
                        {
                            combinedTree.Append(item_goo, newPath);
                        }
                    }
                }
                // The index advances once per snapshot even if that snapshot added no items, so
                // path prefixes always match queue positions.
                index++;
            }

            // 构建最早和最新项的路径表达式
            oldestPath = "{0;*}"; // 最早的项路径固定为 0；*
            // The newest record is the last one held: with 10 records, this is the text {9;*}.
            newestPath = $"{{{_dataQueue.Count - 1};*}}";

            // 输出组合后的树
            DA.SetDataTree(0, combinedTree);

            // 输出最早和最新项的路径
            DA.SetData(1, oldestPath);
            DA.SetData(2, newestPath);
        }

        public override Guid ComponentGuid => new Guid("ECF19109-2A27-4403-9FF9-C633FF2958F5");
        protected override Bitmap Icon => Properties.Resources.queue;
        public override GH_Exposure Exposure => GH_Exposure.primary;
    }
}
