/*
 * Sends one mesh frame to a server on each solve. It reads a mesh, a timestamp string and an
 * optional message, and parses the timestamp as an unsigned 64-bit integer. It then converts the
 * Rhino mesh into the plain Data.Geometry mesh: vertex coordinates, face index arrays and colours
 * scaled to 0–1. The result is wrapped in a GrasshopperOutputData and queued on the transporter
 * shared through ServerConnector, which does the actual sending. The component has no outputs and
 * reports problems only as runtime messages.
 */
using Grasshopper.Kernel;
using Rhino.Geometry;
using System;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Linq;
using Transporter;

namespace Components.Component
{
    public class Send : GH_Component
    {
        /// <summary>
        /// Read from the static connector on every access, so it is null whenever no connection has
        /// set a transporter.
        /// </summary>
        private DataTransporter Transporter => ServerConnector.Transporter;

        public Send()
          : base("Send", "Send", "向服务器发送数据", "BodyAnalytics", "Connection")
        {
            
        }

        public override System.Guid ComponentGuid => new Guid("FEA9C64D-0F46-8039-A5BF-7DAADDED0D3F");

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Timestamp", "Timestamp", "时间戳", GH_ParamAccess.item);
            // The empty default makes Message optional, while Timestamp and Mesh have no default.
            pManager.AddTextParameter("Message", "Message", "消息", GH_ParamAccess.item, "");
            pManager.AddMeshParameter("Mesh", "Mesh", "Mesh", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // 无输出参数
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // 获取输入Mesh
            Rhino.Geometry.Mesh rhinoMesh = null;
            // A missing or null mesh ends the solve silently, without a runtime message.
            if (!DA.GetData("Mesh", ref rhinoMesh) || rhinoMesh == null) return;

            // 获取并验证时间戳
            string timestampStr = "";
            DA.GetData("Timestamp", ref timestampStr);
            // Needs a plain integer string: "12345" parses, while "1.5", "abc" or an empty string
            // give the error below.
            if (!ulong.TryParse(timestampStr, out ulong timestamp))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid timestamp format.");
                return;
            }

            // 获取可选消息
            string message = "";
            DA.GetData("Message", ref message);

            // 转换 Rhino.Mesh 为自定义数据 Mesh
            Data.Geometry.Mesh mesh = ConvertToDataMesh(rhinoMesh);

            // 创建数据对象
            var outputData = new Data.DTO.GrasshopperOutputData
            {
                Timestamp = timestamp,
                Mesh = mesh,
                Message = message
            };

            // 检查 Transporter 实例（只读取一次，连接可能在另一个线程上被关闭）
            var transporter = Transporter;
            if (transporter == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Transporter is not available.");
                return;
            }

            // 将数据加入发送队列
            transporter.Enqueue(outputData);
        }

        /// <summary>
        /// Vertices keep their order, so the face indices copied below still point at the same
        /// positions in the new vertex list.
        /// </summary>
        private Data.Geometry.Mesh ConvertToDataMesh(Rhino.Geometry.Mesh rhinoMesh)
        {
            // 顶点转换
            List<Data.Geometry.Vector3d> vertices = rhinoMesh.Vertices
                .Select(v => new Data.Geometry.Vector3d(v.X, v.Y, v.Z))
                .ToList();

            // 面片转换
            List<int[]> faces = new List<int[]>();
            foreach (Rhino.Geometry.MeshFace face in rhinoMesh.Faces)
            {
                // A triangle is stored as three indices and a quad as four, so a reader can tell
                // them apart by array length.
                if (face.IsTriangle)
                    faces.Add(new int[] { face.A, face.B, face.C });
                else if (face.IsQuad)
                    faces.Add(new int[] { face.A, face.B, face.C, face.D });
            }

            // 可选：转换顶点颜色
            List<Data.Geometry.Color> vertexColors = rhinoMesh.VertexColors
                .Select(c => new Data.Geometry.Color(c.R / 255f, c.G / 255f, c.B / 255f, c.A / 255f))
                .ToList();

            return new Data.Geometry.Mesh(vertices, faces, vertexColors);
        }

        /// <summary>
        /// Returns the resource bitmap directly, unlike Receive, which builds a new bitmap from a
        /// stream.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => Properties.Resources.SEND;
    }
}
