/*
 * Keeps a TCP connection to a server open while Run is true, and passes each GrasshopperInputData
 * it receives to the static OnDataReceived handlers. SolveInstance closes the link when Run is
 * false and reconnects when there is no live socket or the address changed. ConnectToServer opens
 * the socket, wraps it in a DataTransporter, queues an identify message and starts MainLoop on a
 * background task. CloseConnection tears everything down when Run is false, before each reconnect,
 * when receiving fails and when the component leaves the document.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Net.Sockets;
using Grasshopper.Kernel;
using Data;
using Data.DTO;
using Data.Messages;
using Transporter;
using Components.GHData;
using Components.Properties;

namespace Components.Component
{
    public class ServerConnector : GH_Component
    {
        /// <summary>
        /// Null when not connected; SolveInstance checks it and Connected to decide whether to
        /// reconnect.
        /// </summary>
        private TcpClient _client;
        /// <summary>
        /// Holds host:port of the current connection, compared with the inputs to spot an address
        /// change.
        /// </summary>
        private string _address;
        /// <summary>
        /// Cancels the receive loop of the current connection; a new one is made on each connect.
        /// </summary>
        private CancellationTokenSource _cts;
        /// <summary>
        /// Public and static, so all ServerConnector instances share one transporter and a new
        /// connection replaces it; it is null while closed.
        /// </summary>
        public static DataTransporter Transporter;
        /// <summary>
        /// Called from the background receive loop, not from the solve, so subscribers run off the
        /// solve thread.
        /// </summary>
        public static EventHandler<GrasshopperInputData> OnDataReceived;

        public ServerConnector() : base(
            name: "ServerConnector",
            nickname: "ServerConnector",
            description: "连接到服务器",
            category: "BodyAnalytics",
            subCategory: "Connection"
        )
        { }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Host", "Host", "服务器地址", GH_ParamAccess.item, "127.0.0.1");
            pManager.AddIntegerParameter("Port", "Port", "服务器端口", GH_ParamAccess.item, 8899);
            pManager.AddBooleanParameter("Run", "Run", "启动运行", GH_ParamAccess.item, false);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {

        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string host = "";
            int port = 0;
            bool run = false;
            if (!DA.GetData<string>("Host", ref host))
                return;

            if (!DA.GetData<int>("Port", ref port))
                return;

            if (!DA.GetData<bool>("Run", ref run))
                return;

            if (!run)
            {
                CloseConnection();
                Message = "未连接";
                return;
            }

            // Reconnects only when there is no live socket or Host or Port changed, so re-solving
            // with the same address and Run still true keeps the current connection.
            if (_client == null || !_client.Connected || _address != $"{host}:{port}")
            {
                ConnectToServer(host, port);
            }
            Message = _client != null && _client.Connected ? $"已连接到 {host}:{port}" : "未连接";
        }

        private void ConnectToServer(string host, int port)
        {
            CloseConnection();
            _cts = new CancellationTokenSource();
            // The constructor connects synchronously, so the solve waits for it, and a failed
            // connection throws out of SolveInstance after the old connection has already been
            // closed.
            _client = new TcpClient(host, port);
            _address = $"{host}:{port}";
            Transporter = new DataTransporter(_client, _cts.Token);

            // The identify message is queued before the receive loop starts.
            Transporter.Enqueue(
                new IdentifyClientMessage
                {
                    ClientType = ClientType.Grasshopper,
                });
            // The loop gets this transporter and token as arguments, so a later reconnect does not
            // redirect an old loop.
            Task.Run(() => MainLoop(Transporter, _cts.Token));
        }

        /// <summary>
        /// Waits for each message in turn and hands it to the subscribers; a receive failure, or an
        /// exception from a subscriber, ends the loop. Being async void, it relies on its own
        /// catch.
        /// </summary>
        private async void MainLoop(DataTransporter transporter, CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                try
                {
                    var response = await transporter.Receive<GrasshopperInputData>();
                    OnDataReceived?.Invoke(this, response);
                }
                catch
                {
                    // A loop that was cancelled leaves the connection alone: it may already be a
                    // new one.
                    if (!token.IsCancellationRequested)
                        CloseConnection();
                    break;
                }
            }
        }
        private void CloseConnection()
        {
            // Cancelling first lets a running loop see the cancellation in its catch, so it skips
            // calling this method again.
            _cts?.Cancel();
            Transporter?.Dispose();
            _client?.Close();
            // Clearing the fields makes the next solve with Run true reconnect.
            Transporter = null;
            _client = null;
        }

        public override void RemovedFromDocument(GH_Document document)
        {
            // Removing the component closes the socket, so the loop does not outlive it.
            CloseConnection();
            base.RemovedFromDocument(document);
        }

        protected override Bitmap Icon => Resources.CONNECT;

        public override Guid ComponentGuid => new Guid("484B0461-B372-C94C-E3EC-F4CEE1A9C7E5");
    }
}
