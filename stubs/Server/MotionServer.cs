// Stand-in for the motion-data server: it plays a recording (the CSV that the server saves) back
// to its clients over TCP on 127.0.0.1, built from the project's own Data and Transporter.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using CsvHelper;
using Data;
using Data.DTO;
using Data.Geometry;
using Data.Messages;
using MessagePack;
using Transporter;

namespace Server
{
    public class MotionServer : IDisposable
    {
        private readonly TcpListener _listener;
        private readonly CancellationTokenSource _cts = new();
        private readonly List<GrasshopperInputData> _frames;
        private readonly int _interval;
        private readonly bool _raw;
        private readonly TextWriter _log;

        /// <summary>Port 0 takes a free port; Port tells which once started.</summary>
        public MotionServer(int port, string recording, int interval, bool raw, TextWriter log)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _frames = ReadRecording(recording);
            _interval = interval;
            _raw = raw;
            _log = TextWriter.Synchronized(log);
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public void Start()
        {
            _listener.Start();
            Task.Run(async () =>
            {
                while (!_cts.IsCancellationRequested)
                {
                    var client = await _listener.AcceptTcpClientAsync();
                    _ = Task.Run(() => Serve(client));
                }
            });
        }

        private async Task Serve(TcpClient client)
        {
            try
            {
                if (_raw) await ServeRaw(client.GetStream());
                else await ServeClient(client);
            }
            catch (Exception e)
            {
                _log.WriteLine($"client left: {e.Message}");
            }
            finally
            {
                client.Close();
            }
        }

        /// <summary>
        /// The client names itself first; a Grasshopper client then gets one GrasshopperInputData
        /// per row, every interval, over and over until it leaves, while what it sends is read.
        /// </summary>
        private async Task ServeClient(TcpClient client)
        {
            using var transporter = new DataTransporter(client, _cts.Token);
            var identity = await transporter.Receive<IdentifyClientMessage>();
            _log.WriteLine($"client identified as {identity.ClientType}");
            if (identity.ClientType != ClientType.Grasshopper) return;

            var reading = ReadOutputs(transporter);
            for (int i = 0; !reading.IsCompleted; i = (i + 1) % _frames.Count)
            {
                transporter.Enqueue(_frames[i]);
                await Task.WhenAny(reading, Task.Delay(_interval));
            }
            await reading;
        }

        private async Task ReadOutputs(DataTransporter transporter)
        {
            while (true)
            {
                var message = await transporter.ReceiveMessage();
                if (message.Name != nameof(GrasshopperOutputData)) continue;
                var output = MessagePackSerializer.Deserialize<GrasshopperOutputData>(message.Body);
                _log.WriteLine($"GrasshopperOutputData timestamp={output.Timestamp} vertices={output.Mesh?.Vertices.Count ?? 0} " +
                               $"faces={output.Mesh?.Faces.Count ?? 0} message={output.Message}");
            }
        }

        /// <summary>For Data's Receiver: a 4-byte length in the machine's byte order, then the FrameDataDTO.</summary>
        private async Task ServeRaw(NetworkStream stream)
        {
            for (int i = 0; ; i = (i + 1) % _frames.Count)
            {
                var body = MessagePackSerializer.Serialize(new FrameDataDTO { Timestamp = _frames[i].Timestamp, Bodies = _frames[i].Bodies });
                await stream.WriteAsync(BitConverter.GetBytes(body.Length), 0, 4, _cts.Token);
                await stream.WriteAsync(body, 0, body.Length, _cts.Token);
                await Task.Delay(_interval, _cts.Token);
            }
        }

        private class RcsPose
        {
            public Vector3d Location { get; set; }
            public Quaternion Orientation { get; set; }
        }

        /// <summary>
        /// Header Timestamp,Body,RCS,PyMessage,GhMessage; Body is a JSON array of Data.DTO.Body,
        /// RCS the pose as JSON, where an empty cell means the origin and no rotation.
        /// </summary>
        public static List<GrasshopperInputData> ReadRecording(string path)
        {
            var frames = new List<GrasshopperInputData>();
            using var reader = new StreamReader(path);
            using var csv = new CsvReader(reader, CultureInfo.InvariantCulture);
            csv.Read();
            csv.ReadHeader();
            while (csv.Read())
            {
                var bodies = csv.GetField("Body");
                var rcs = csv.GetField("RCS");
                var pose = string.IsNullOrWhiteSpace(rcs) ? new RcsPose() : JsonSerializer.Deserialize<RcsPose>(rcs);
                frames.Add(new GrasshopperInputData
                {
                    Timestamp = ulong.Parse(csv.GetField("Timestamp"), CultureInfo.InvariantCulture),
                    Bodies = string.IsNullOrWhiteSpace(bodies) ? new List<Body>() : JsonSerializer.Deserialize<List<Body>>(bodies),
                    PyMessage = csv.GetField("PyMessage"),
                    RCSLocation = pose.Location ?? new Vector3d(0, 0, 0),
                    RCSOrientation = pose.Orientation ?? new Quaternion(0, 0, 0, 1)
                });
            }
            return frames;
        }

        public void Dispose()
        {
            _cts.Cancel();
            _listener.Stop();
        }
    }
}
