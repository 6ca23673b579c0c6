/*
 * Drives the ServerConnector, Receive and Send components against a MotionServer that each test
 * starts on an OS-chosen loopback port. The server's text log is what most tests wait on. xUnit
 * builds a new instance for each test, so every test gets its own server and its own document, and
 * Dispose clears the document before stopping the server. ServerConnector keeps OnDataReceived and
 * Transporter on the type, not the instance, so they outlive a test instance, and a test that
 * subscribes must unsubscribe.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Components.Component;
using Data.DTO;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Server;
using Xunit;

namespace Tests
{
    /// <summary>The network components against the server stand-in, on a free loopback port.</summary>
    public class ConnectionTests : IDisposable
    {
        /// <summary>
        /// Collects the server's log lines. The tests poll it through Log.
        /// </summary>
        private readonly StringWriter _log = new();
        private readonly MotionServer _server;
        private readonly GH_Document _document = new();

        public ConnectionTests()
        {
            // Port 0 lets the operating system choose a free port. The tests then read the chosen
            // port back from _server.Port after Start.
            _server = new MotionServer(0, Gh.Recording, 20, false, _log);
            _server.Start();
        }

        public void Dispose()
        {
            // ToList takes a copy first, because removing objects while enumerating the live
            // Objects collection would change it mid-loop.
            foreach (var component in _document.Objects.ToList()) _document.RemoveObject(component, false);
            _server.Dispose();
        }

        private string Log
        {
            // Reads under a lock on the writer, so the read never runs alongside another writer
            // call that takes the same lock.
            get { lock (_log) return _log.ToString(); }
        }

        /// <summary>
        /// Sets the three inputs as persistent data. Run defaults to true, so the connector
        /// connects on its first solution.
        /// </summary>
        private ServerConnector Connector(int port, bool run = true) =>
            new ServerConnector().Set("Host", "127.0.0.1").Set("Port", port).Set("Run", run);

        private void Solve(params GH_Component[] components)
        {
            foreach (var component in components) _document.AddObject(component, false);
            // NewSolution(true) expires every object and solves at once, so outputs and Message
            // are set by the time this returns.
            _document.NewSolution(true);
        }

        [Fact]
        public void ServerConnector_identifies_as_Grasshopper_and_passes_on_what_it_receives()
        {
            GrasshopperInputData received = null;
            // ??= keeps only the first frame, which the timestamp check below compares with the
            // recording's first row.
            EventHandler<GrasshopperInputData> handler = (sender, data) => received ??= data;
            // OnDataReceived is static, so the handler is removed in finally to stop it firing
            // during later tests.
            ServerConnector.OnDataReceived += handler;
            try
            {
                var connector = Connector(_server.Port);
                Solve(connector);
                // The Message text, which names host and port, is set during the solve itself,
                // before any frame has to arrive.
                Assert.Equal($"已连接到 127.0.0.1:{_server.Port}", connector.Message);
                // Waits for both the first frame and the server's log line that the client
                // identified itself.
                Gh.Until(() => received != null && Log.Contains("client identified as Grasshopper"));
                Assert.Equal(MotionServer.ReadRecording(Gh.Recording)[0].Timestamp, received.Timestamp);

                // A new port with Run still true moves the connection to that server.
                var otherLog = new StringWriter();
                using var other = new MotionServer(0, Gh.Recording, 20, false, otherLog);
                other.Start();
                // ExpireSolution(true) re-solves the connector with the new port while Run stays
                // true. The first server then logs that the client left, and the second logs a new
                // identification.
                connector.Set("Port", other.Port).ExpireSolution(true);
                Gh.Until(() => Log.Contains("client left") && otherLog.ToString().Contains("client identified as Grasshopper"));

                // Turning Run off drops the connection and clears the static Transporter. The
                // second server then logs the departure.
                connector.Set("Run", false).ExpireSolution(true);
                Assert.Equal("未连接", connector.Message);
                Assert.Null(ServerConnector.Transporter);
                Gh.Until(() => otherLog.ToString().Contains("client left"));
            }
            finally
            {
                ServerConnector.OnDataReceived -= handler;
            }
        }

        [Fact]
        public void ServerConnector_reports_an_unreachable_server()
        {
            // Binding to port 0 and stopping again gives a port that was just free and now has no
            // listener, so nothing answers the connection attempt.
            var closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            var port = ((IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();
            var connector = Connector(port);
            Solve(connector);
            // The failure shows as exactly one error, and no Transporter is left behind.
            Assert.Single(connector.Errors());
            Assert.Null(ServerConnector.Transporter);
        }

        [Fact]
        public void Receive_outputs_the_latest_frame_on_its_timer()
        {
            // A short Interval keeps the wait in Until short.
            var receive = new Receive().Set("Interval", 50);
            // Deleted, then restored by undo: the same instance comes back and still receives.
            _document.AddObject(receive, false);
            _document.RemoveObject(receive, false);
            Solve(Connector(_server.Port), receive);
            // Frames reach the outputs on Receive's timer rather than during the solve, so the
            // test pumps messages until Body has data.
            Gh.Until(() => receive.Out("Body").Count > 0);

            // Timestamp comes out as text. Parsing it as a ulong finds whichever recorded frame
            // was the latest when the timer fired, not necessarily the first one.
            var timestamp = ulong.Parse(receive.One<string>("Timestamp"));
            var frame = MotionServer.ReadRecording(Gh.Recording).First(f => f.Timestamp == timestamp);
            var bodies = receive.Out("Body").Cast<RhinoData.RhinoBody>().ToList();
            Assert.Equal(frame.Bodies.Select(b => b.Id), bodies.Select(b => b.Id));
            // Compared to 5 decimal places, because keypoints pass from 32-bit floats into Rhino's
            // double-based types.
            Assert.Equal(frame.Bodies[0].Keypoints[21].Y, bodies[0].Keypoints[21].Y, 5);
            Assert.Equal("walk", receive.One<string>("PyMessage"));
            // The recorded pose stands at (1,2,0), turned a quarter about Z.
            var plane = receive.One<Plane>("RCSLocation");
            Gh.Near(new Point3d(1, 2, 0), plane.Origin);
            Gh.Near(new Point3d(0, 1, 0), new Point3d(plane.XAxis));
        }

        [Fact]
        public void Receive_warns_when_the_interval_is_not_positive()
        {
            var receive = new Receive().Set("Interval", 0);
            Solve(receive);
            // A non-positive Interval gives exactly one warning, compared by its full text.
            Assert.Equal(new[] { "Interval 必须大于 0" }, receive.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
        }

        [Fact]
        public void Send_passes_mesh_message_and_timestamp_to_the_server()
        {
            var mesh = new Mesh();
            mesh.Vertices.Add(0, 0, 0);
            mesh.Vertices.Add(1, 0, 0);
            mesh.Vertices.Add(1, 1, 0);
            mesh.Vertices.Add(0, 1, 0);
            mesh.Faces.AddFace(0, 1, 2, 3);
            // One quad and one triangle, so faces=2 in the log counts both kinds, next to the four
            // vertices.
            mesh.Faces.AddFace(0, 1, 2);
            var send = new Send().Set("Timestamp", "42").Set("Message", "hi").Set("Mesh", mesh);
            Solve(Connector(_server.Port), send);
            Assert.Empty(send.Errors());
            // One exact log line checks timestamp, vertex and face counts, and message together.
            Gh.Until(() => Log.Contains("GrasshopperOutputData timestamp=42 vertices=4 faces=2 message=hi"));
        }

        [Fact]
        public void Send_needs_a_numeric_timestamp_and_a_connection()
        {
            var mesh = Mesh.CreateFromCylinder(new Cylinder(new Circle(1), 2), 2, 6);
            // "soon" cannot be parsed as a number.
            var badTimestamp = new Send().Set("Timestamp", "soon").Set("Mesh", mesh);
            // No ServerConnector is solved in this document, so this Send finds no Transporter.
            var unconnected = new Send().Set("Timestamp", "1").Set("Mesh", mesh);
            // Both components are solved together, and each gets its own single error.
            Solve(badTimestamp, unconnected);
            Assert.Equal(new[] { "Invalid timestamp format." }, badTimestamp.Errors());
            Assert.Equal(new[] { "Transporter is not available." }, unconnected.Errors());
        }
    }
}
