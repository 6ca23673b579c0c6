/*
 * Exercises DataTransporter over a real loopback TCP pair. Each test wraps one end and plays the
 * peer by hand on the other. Frames are a four-byte length followed by a MessagePack Message whose
 * Body holds the serialized payload. The constructor connects the pair, and Dispose cancels the
 * shared token before closing both sockets and the listener.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Data;
using Data.DTO;
using MessagePack;
using Transporter;
using Xunit;

namespace Tests
{
    public class TransporterTests : IDisposable
    {
        /// <summary>
        /// Port 0 lets the operating system pick a free port, which the constructor reads back from
        /// LocalEndpoint for the client.
        /// </summary>
        private readonly TcpListener _listener = new(IPAddress.Loopback, 0);
        private readonly CancellationTokenSource _cts = new();
        private readonly TcpClient _client;
        private readonly TcpClient _peer;

        public TransporterTests()
        {
            _listener.Start();
            _client = new TcpClient("127.0.0.1", ((IPEndPoint)_listener.LocalEndpoint).Port);
            _peer = _listener.AcceptTcpClient();
        }

        public void Dispose()
        {
            _cts.Cancel();
            _client.Close();
            _peer.Close();
            _listener.Stop();
        }

        private static byte[] Read(Stream stream, int length)
        {
            var bytes = new byte[length];
            // Stream.Read may return fewer bytes than asked, so the loop keeps reading until the
            // whole length is in.
            for (int read = 0; read < length;) read += stream.Read(bytes, read, length - read);
            return bytes;
        }

        /// <summary>
        /// BitConverter writes the length in the machine's byte order, the same order the tests use
        /// to read lengths back.
        /// </summary>
        private static byte[] Frame(byte[] body) => BitConverter.GetBytes(body.Length).Concat(body).ToArray();

        [Fact]
        public async Task Messages_go_out_and_come_in_as_length_prefixed_MessagePack()
        {
            using var transporter = new DataTransporter(_client, _cts.Token);
            transporter.Enqueue(new PythonOutputData { Timestamp = 4, Message = "hi" });

            var stream = _peer.GetStream();
            var message = MessagePackSerializer.Deserialize<Message>(Read(stream, BitConverter.ToInt32(Read(stream, 4), 0)));
            Assert.Equal("PythonOutputData", message.Name);
            Assert.Equal("hi", MessagePackSerializer.Deserialize<PythonOutputData>(message.Body).Message);

            var reply = MessagePackSerializer.Serialize(new Message { Name = "x", Body = MessagePackSerializer.Serialize(new PythonOutputData { Timestamp = 8 }) });
            // The envelope name is "x", yet the test expects Receive to decode the body as the
            // requested type.
            stream.Write(Frame(reply), 0, reply.Length + 4);
            Assert.Equal(8ul, (await transporter.Receive<PythonOutputData>()).Timestamp);
        }

        [Fact]
        public async Task A_negative_length_is_refused()
        {
            using var transporter = new DataTransporter(_client, _cts.Token);
            _peer.GetStream().Write(BitConverter.GetBytes(-1), 0, 4);
            await Assert.ThrowsAsync<InvalidDataException>(() => transporter.ReceiveMessage());
        }

        [Fact]
        public async Task CanMessageDrop_is_asked_only_while_five_or_more_wait()
        {
            using var transporter = new DataTransporter(_client, _cts.Token);
            var asked = new List<string>();
            transporter.CanMessageDrop = message =>
            {
                asked.Add(message.Name);
                return int.Parse(message.Name) % 2 == 0;
            };
            // A message bigger than the socket's buffers holds the sender, once it has started on
            // it, until the peer reads; meanwhile the next ten wait in the queue together.
            transporter.EnqueueMessage(new Message { Name = "big", Body = new byte[64 << 20] });
            var stream = _peer.GetStream();
            // Reading the big message's length prefix shows the sender has begun on it before the
            // ten small ones are queued.
            var bigLength = BitConverter.ToInt32(Read(stream, 4), 0);
            for (int i = 0; i < 10; i++) transporter.EnqueueMessage(new Message { Name = i.ToString(), Body = [] });
            Read(stream, bigLength);

            using var peer = new DataTransporter(_peer, _cts.Token);
            var received = new List<string>();
            for (int i = 0; i < 7; i++) received.Add((await peer.ReceiveMessage()).Name);

            // Even names return true and are dropped. Message 4 is asked with five still behind it
            // (5 to 9). Message 5, with four behind, is sent without asking. So 0, 2 and 4 are
            // lost and seven arrive.
            Assert.Equal(new[] { "0", "1", "2", "3", "4" }, asked);
            Assert.Equal(new[] { "1", "3", "5", "6", "7", "8", "9" }, received);
        }
    }
}
