/*
 * Receives pose frames from a server and republishes them as Grasshopper outputs at a fixed pace.
 * A static ServerConnector event stores each incoming frame in one field, and newer frames
 * overwrite older ones. A System.Timers.Timer, created on the first valid solve, checks that field
 * on a worker thread and expires the solution on the UI thread when a frame is waiting.
 * SolveInstance then takes that frame and converts it to outputs. Removing the component
 * unsubscribes from the event and drops the timer, and adding it again subscribes again.
 */
using Data.DTO;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using RhinoData;
using Rhino.Geometry;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Transporter;
using Components.GHData;
using Components.GHParam;
using System.Windows.Forms;

namespace Components.Component
{
    public class Receive : GH_Component, IDisposable
    {
        /// <summary>
        /// Written by the event handler on the raising thread, checked by the timer and taken by
        /// SolveInstance; holds only the newest frame.
        /// </summary>
        private GrasshopperInputData _latestInputData;
        /// <summary>
        /// Null until the first solve with a positive interval, and null again after Dispose, so
        /// the next solve builds a new one.
        /// </summary>
        private System.Timers.Timer _outputTimer;

        public Receive()
          : base("Receive", "Receive", "接收来自服务器的数据", "BodyAnalytics", "Connection")
        {
            // 订阅静态事件
            ServerConnector.OnDataReceived += OnDataReceived;
            
        }

        // 事件处理方法
        private void OnDataReceived(object sender, GrasshopperInputData data)
        {
            // A plain overwrite with no queue, so any frames that arrive between two solves are
            // lost except the last.
            _latestInputData = data;
        }

        // 输入参数定义
        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            // 输出间隔参数
            pManager.AddIntegerParameter("Interval", "Interval", "输出间隔（毫秒）", GH_ParamAccess.item, 1000);

        }

        // 输出参数定义
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter("Timestamp", "Timestamp", "时间戳", GH_ParamAccess.item);
            pManager.AddParameter(new ParamBody(), "Body", "Body", "Body", GH_ParamAccess.list);
            pManager.AddTextParameter("PyMessage", "PyMessage", "Python 消息", GH_ParamAccess.item);
            pManager.AddPlaneParameter("RCSLocation", "RCSLocation", "RCS 位置", GH_ParamAccess.item);
        }

        // 核心处理逻辑
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // 获取输出间隔参数
            int interval = 1000;
            // With no Interval value the solve stops before touching the timer.
            if (!DA.GetData("Interval", ref interval))
                return;

            // 验证间隔值并显示提示
            if (interval <= 0)
            {
                // Returns before the timer is created or changed, so a running timer keeps its
                // previous interval.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Interval 必须大于 0");
                return;
            }
            else if (interval <= 100)
            {
                // Values from 1 to 100 still go on to set the timer; only the remark is added.
                AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Interval 设置得过低可能影响性能");
            }

            // 更新定时器间隔
            if (_outputTimer == null)
            {
                // Elapsed fires on a thread-pool thread, which is why the handler marshals to the
                // UI before expiring.
                _outputTimer = new System.Timers.Timer(interval);
                _outputTimer.Elapsed += OutputTimer_Elapsed;
                _outputTimer.Start();
            }
            else
            {
                _outputTimer.Interval = interval;
            }

            // 取出并清空_latestInputData：一次取出整帧，求解期间到达的帧留到下一次
            var latestInputData = Interlocked.Exchange(ref _latestInputData, null);
            // 检查最新输入数据是否存在
            if (latestInputData != null)
            {
                // 将数据转换为 Grasshopper 类型
                var timestamp = latestInputData.Timestamp;
                // Each DTO body is wrapped first as a RhinoBody and then as a GHBody for the Body
                // output.
                var bodies = latestInputData.Bodies
                    .Select(body => new GHBody(new RhinoBody(body)))
                    .ToList();
                var pyMessage = latestInputData.PyMessage;
                // The plane starts as WorldXY and is rotated by the orientation transform. Its
                // origin is set afterwards, so it always ends at RCSLocation whatever translation
                // the transform holds.
                Point3d RCSLocation = RhinoData.Utils.ToPoint3d(latestInputData.RCSLocation);
                Transform RCSOrientation = RhinoData.Utils.ToTransform(latestInputData.RCSOrientation);
                Plane RCSPlane = new Plane(Plane.WorldXY);
                RCSPlane.Transform(RCSOrientation);
                RCSPlane.Origin = RCSLocation;
                GH_Plane ghPlane = new GH_Plane(RCSPlane);

                // 设置输出
                DA.SetData("Timestamp", timestamp);
                // When no frame is waiting, none of the outputs are set during this solution.
                DA.SetDataList("Body", bodies);
                DA.SetData("PyMessage", pyMessage);
                DA.SetData("RCSLocation", ghPlane);
            }
        }

        /// <summary>
        /// Expires the solution only while a frame is pending, so intervals with no new data cause
        /// no recompute.
        /// </summary>
        private void OutputTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // 检查最新输入数据是否存在
            if (_latestInputData != null)
            {
                // 刷新gh界面
                if (Grasshopper.Instances.DocumentEditor.InvokeRequired)
                {
                    // Invoke blocks the timer thread until the UI thread has run ExpireSolution.
                    Grasshopper.Instances.DocumentEditor.Invoke(new MethodInvoker(() => ExpireSolution(true)));
                }
                else
                {
                    ExpireSolution(true);
                }
            }
        }

        // 组件（再次）加入文档时重新订阅，例如撤销删除之后
        public override void AddedToDocument(GH_Document document)
        {
            // Removing the handler before adding it keeps it registered once, even though the
            // constructor has already subscribed.
            ServerConnector.OnDataReceived -= OnDataReceived;
            ServerConnector.OnDataReceived += OnDataReceived;
            base.AddedToDocument(document);
        }

        // 组件移除处理
        public override void RemovedFromDocument(GH_Document document)
        {
            // Unsubscribes and stops the timer before the base class handles the removal.
            Dispose();
            base.RemovedFromDocument(document);
        }

        // 资源释放方法
        public void Dispose()
        {
            ServerConnector.OnDataReceived -= OnDataReceived;
            // The timer is stopped but not disposed; setting the field to null lets SolveInstance
            // start a new one later.
            _outputTimer?.Stop();
            _outputTimer = null;
        }

        // 组件图标
        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                // GDI+ 要求流在位图的整个生命周期内保持打开，所以这里不释放它
                return new System.Drawing.Bitmap(new MemoryStream(Properties.Resources.RECEIVE));
            }
        }

        // 全局唯一标识符
        public override Guid ComponentGuid => new Guid("db11c285-08e4-4815-aa15-9e84958347a4");
    }
}
