/*
 * Tests the data layer without Grasshopper: MessagePack serialization of the DTOs, the Transform
 * and CorrectBody maths, Line and Mesh equality, FrameData's filtering, and the Receiver that
 * reads length-prefixed frames over TCP. Body builds one fully populated sample body, which
 * several tests start from and then change. The Receiver tests take frames either from a
 * MotionServer replaying the recording or from a bare TcpListener whose accepted socket the test
 * writes to by hand. They collect DataReceived events under a lock, because the handler adds to
 * the list while the test thread reads it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Data;
using Data.DTO;
using Data.DTO.Enum;
using Data.Geometry;
using MessagePack;
using MessagePack.Resolvers;
using Server;
using Xunit;

namespace Tests
{
    public class DataTests
    {
        /// <summary>
        /// Every array field gets at least one entry. Keypoints holds 34 points (i, 0, 1), so
        /// keypoint i has X equal to i. GlobalRootOrientation (0, 0, 0.6, 0.8) is a turn of about
        /// 73.7° about Z. TrackingState is never set here, so it keeps its default.
        /// </summary>
        internal static Body Body(int id) => new Body
        {
            Id = id, UniqueObjectId = $"u{id}", ActionState = OBJECT_ACTION_STATE.MOVING,
            Position = new Vector3d(1, 0, 0), Velocity = new Vector3d(0, 1, 0), PositionCovariance = [1, 2],
            Confidence = 0.5f, HeadPosition = new Vector3d(0, 0, 1), Dimensions = new Vector3d(1, 2, 3),
            BoundingBox = [new Vector3d(1, 1, 1)], HeadBoundingBox = [new Vector3d(2, 0, 0)],
            Keypoints = Enumerable.Range(0, 34).Select(i => new Vector3d(i, 0, 1)).ToArray(), KeypointConfidence = [0.9f],
            LocalPositionPerJoint = [new Vector3d(0, 1, 0)], LocalOrientationPerJoint = [new Quaternion(0, 0, 0, 1)],
            GlobalRootOrientation = new Quaternion(0, 0, 0.6f, 0.8f)
        };

        /// <summary>
        /// Compares by distance, so float rounding from rotations doesn't fail the check.
        /// </summary>
        private static void Near(Vector3d expected, Vector3d actual) =>
            Assert.True((expected - actual).Magnitude() < 1e-5, $"expected {expected}, got {actual}");

        [Fact]
        public void Messages_round_trip_with_the_bytes_of_the_generated_resolver()
        {
            var data = new GrasshopperInputData
            {
                Timestamp = 9, Bodies = [Body(3)], PyMessage = "m",
                RCSLocation = new Vector3d(1, 2, 3), RCSOrientation = new Quaternion(0, 0, 1, 0)
            };
            // The generated resolver is looked up by its full name in Body's assembly, and its
            // static Instance field is read by reflection.
            var generated = (IFormatterResolver)typeof(Body).Assembly.GetType("MessagePack.GeneratedMessagePackResolver")
                .GetField("Instance").GetValue(null);
            // StandardResolver comes after the generated resolver and handles any type the
            // generated one doesn't cover.
            var options = MessagePackSerializerOptions.Standard.WithResolver(CompositeResolver.Create(generated, StandardResolver.Instance));
            var bytes = MessagePackSerializer.Serialize(data);
            // Default serialization must give the same bytes as the generated resolver, for both
            // the input message and the output message.
            Assert.Equal(bytes, MessagePackSerializer.Serialize(data, options));
            var mesh = new GrasshopperOutputData { Timestamp = 1, Message = "m", Mesh = new Mesh([new Vector3d(1, 2, 3)], [[0, 0, 0]], [new Color(1, 0, 0, 1)]) };
            Assert.Equal(MessagePackSerializer.Serialize(mesh), MessagePackSerializer.Serialize(mesh, options));

            // Deserializing with the generated resolver returns the single body with its keypoints
            // and root orientation intact.
            var body = Assert.Single(MessagePackSerializer.Deserialize<GrasshopperInputData>(bytes, options).Bodies);
            Assert.Equal(Body(3).Keypoints, body.Keypoints);
            Assert.Equal(new[] { 0f, 0f, 0.6f, 0.8f }, new[] { body.GlobalRootOrientation.X, body.GlobalRootOrientation.Y, body.GlobalRootOrientation.Z, body.GlobalRootOrientation.W });
            // Vector3d goes out as [X, Y, Z] in 32-bit floats.
            Assert.Equal(new byte[] { 0x93, 0xCA, 0x3F, 0x80, 0, 0, 0xCA, 0x40, 0, 0, 0, 0xCA, 0x40, 0x40, 0, 0 },
                MessagePackSerializer.Serialize(new Vector3d(1, 2, 3)));
        }

        [Fact]
        public void Transform_scales_then_rotates_then_translates()
        {
            // Scaling (1,0,0) by 2 gives (2,0,0), a quarter turn about Z gives (0,2,0), and moving
            // by (1,0,0) gives (1,2,0). Moving first would end at (0,4,0) instead.
            var quarterTurn = new Transform(1, 0, 0, 0, 0, (float)(Math.PI / 2), 2);
            Near(new Vector3d(1, 2, 0), quarterTurn.TransformPoint(new Vector3d(1, 0, 0)));
            // With no translation and scale 1, only the quarter turn remains, taking (1,0,0) to
            // (0,1,0).
            Near(new Vector3d(0, 1, 0), new Transform(0, 0, 0, 0, 0, (float)(Math.PI / 2), 1).TransformPoint(new Vector3d(1, 0, 0)));
        }

        [Fact]
        public void CorrectBody_maps_every_point_field_and_scales_the_dimensions()
        {
            var body = Body(1);
            // A root turn about X replaces Body's turn about Z, so the composed result checked
            // below separates the two axes.
            body.GlobalRootOrientation = new Quaternion(0.6f, 0, 0, 0.8f);
            var half = (float)Math.Sqrt(0.5);
            // A quarter turn about Z (z and w both √0.5), scale 2 and translation (1,0,0).
            // Position (1,0,0) scales to (2,0,0), turns to (0,2,0) and moves to (1,2,0).
            body.CorrectBody(new Transform(new Vector3d(1, 0, 0), new Quaternion(0, 0, half, half), 2));

            Near(new Vector3d(1, 2, 0), body.Position);
            // Velocity and the parent-relative joint positions are turned and scaled, not moved.
            Near(new Vector3d(-2, 0, 0), body.Velocity);
            Near(new Vector3d(1, 0, 2), body.HeadPosition);
            // Dimensions are only scaled: (1,2,3) becomes (2,4,6), with no turn and no move.
            Near(new Vector3d(2, 4, 6), body.Dimensions);
            // BoundingBox (1,1,1) scales to (2,2,2), turns to (-2,2,2) and moves to (-1,2,2).
            // Keypoint 3, (3,0,1), goes the same way to (1,6,2).
            Near(new Vector3d(-1, 2, 2), body.BoundingBox[0]);
            Near(new Vector3d(1, 4, 0), body.HeadBoundingBox[0]);
            Near(new Vector3d(1, 6, 2), body.Keypoints[3]);
            Near(new Vector3d(-2, 0, 0), body.LocalPositionPerJoint[0]);
            // The root turns Y to (0, 0.28, 0.96) about X; the transform then turns that about Z.
            Near(new Vector3d(-0.28f, 0, 0.96f), body.GlobalRootOrientation.Rotate(new Vector3d(0, 1, 0)));
        }

        [Fact]
        public void Line_length_and_direction_sensitive_equality()
        {
            var line = new Line(new Vector3d(0, 0, 0), new Vector3d(3, 4, 0));
            // A 3-4-5 triangle gives a length of exactly 5.
            Assert.Equal(5f, line.Length());
            Assert.True(line == new Line(new Vector3d(0, 0, 0), new Vector3d(3, 4, 0)));
            // The same endpoints in reverse order do not compare equal.
            Assert.False(line == new Line(new Vector3d(3, 4, 0), new Vector3d(0, 0, 0)));
        }

        [Fact]
        public void Mesh_needs_three_indices_a_face_and_compares_faces_by_their_indices()
        {
            var mesh = new Mesh();
            // A face with only two indices throws.
            Assert.Throws<ArgumentException>(() => mesh.AddFace([0, 1]));
            var face = new[] { 0, 1, 2 };
            var a = new Mesh([new Vector3d(0, 0, 0)], [face], [new Color(1, 0, 0, 1)]);
            Assert.True(a == new Mesh([new Vector3d(0, 0, 0)], [face], [new Color(1, 0, 0, 1)]));
            // A separate array holding the same indices still compares equal, so faces are
            // compared by their content, not by reference.
            Assert.True(a == new Mesh([new Vector3d(0, 0, 0)], [new[] { 0, 1, 2 }], [new Color(1, 0, 0, 1)]));
            // Only the colour differs here, and that alone makes the meshes unequal.
            Assert.False(a == new Mesh([new Vector3d(0, 0, 0)], [face], [new Color(0, 0, 1, 1)]));
            // Colours left out get one empty entry a vertex; AddVertex fills in opaque white.
            var plain = new Mesh([new Vector3d(0, 0, 0)], []);
            plain.AddVertex(new Vector3d(1, 0, 0));
            Assert.Equal(new[] { null, new Color(1, 1, 1, 1) }, plain.Colors);
        }

        [Fact]
        public void FrameData_leaves_out_bodies_that_are_not_tracked()
        {
            var tracked = Body(1);
            tracked.TrackingState = OBJECT_TRACKING_STATE.OK;
            // Body(2) keeps the default TrackingState, which BodiesTracking leaves out. Only the
            // body set to OK remains, both in BodiesTracking and in the DTO.
            var frame = new FrameData(7, 0, [Body(2), tracked]) { RcsRotation = Math.PI };

            Assert.Equal(new[] { 1 }, frame.BodiesTracking.Select(b => b.Id));
            var dto = frame.ToDTO();
            Assert.Equal(7ul, dto.Timestamp);
            Assert.Equal(new[] { 1 }, dto.Bodies.Select(b => b.Id));
            // An RcsRotation of π gives z = sin(π/2) = 1 and w = cos(π/2). W is zero only up to
            // rounding, hence the 6-digit check.
            var q = frame.RcsQuaternion;
            Assert.Equal(new[] { 0f, 0f, 1f }, new[] { q.X, q.Y, q.Z });
            Assert.Equal(0, q.W, 6);
        }

        [Fact]
        public void Receiver_raises_each_recorded_frame_from_the_server()
        {
            var recorded = MotionServer.ReadRecording(Gh.Recording);
            // Replays the recording straight to a Receiver, with no Grasshopper component
            // involved.
            using var server = new MotionServer(0, Gh.Recording, 20, true, TextWriter.Null);
            server.Start();
            var frames = new List<FrameDataDTO>();
            using var receiver = new Receiver("127.0.0.1", server.Port);
            receiver.DataReceived += (sender, frame) => { lock (frames) frames.Add(frame); };
            // Waits for at least four frames. More may arrive before Close, so only the first four
            // are compared.
            Gh.Until(() => { lock (frames) return frames.Count >= 4; });
            receiver.Close();

            lock (frames)
            {
                Assert.Equal(recorded.Take(4).Select(f => f.Timestamp), frames.Take(4).Select(f => f.Timestamp));
                // The recording's first frame has no bodies, while its third frame carries at
                // least one.
                Assert.Empty(frames[0].Bodies);
                Assert.Equal(recorded[2].Bodies[0].Keypoints, frames[2].Bodies[0].Keypoints);
            }
        }

        [Fact]
        public void Receiver_joins_a_frame_split_across_reads_and_closes_when_the_stream_ends()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var frames = new List<FrameDataDTO>();
            using var receiver = new Receiver("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
            receiver.DataReceived += (sender, frame) => { lock (frames) frames.Add(frame); };
            using var peer = listener.AcceptTcpClient();
            var stream = peer.GetStream();

            var body = MessagePackSerializer.Serialize(new FrameDataDTO { Timestamp = 5, Bodies = [Body(1)] });
            // A 4-byte length prefix (body.Length as an int, in the machine's byte order),
            // followed by the MessagePack body.
            var bytes = BitConverter.GetBytes(body.Length).Concat(body).ToArray();
            // Three writes: the first two bytes of the prefix, the next 30 bytes, then the rest.
            // Neither the prefix nor the body arrives in one piece.
            foreach (var part in new[] { bytes.Take(2), bytes.Skip(2).Take(30), bytes.Skip(32) })
            {
                var chunk = part.ToArray();
                stream.Write(chunk, 0, chunk.Length);
                stream.Flush();
                // The pause makes it likely that each chunk reaches the receiver in a separate
                // read.
                Thread.Sleep(50);
            }
            Gh.Until(() => { lock (frames) return frames.Count == 1; });
            // All 34 keypoints survive the reassembly.
            Assert.Equal(34, frames[0].Bodies[0].Keypoints.Length);

            // Once the stream ends the loop stops and the Receiver closes its side.
            peer.Client.Shutdown(SocketShutdown.Send);
            // With a 5-second timeout, a receiver that never closes makes Read throw instead of
            // hanging. A return of 0 means the receiver closed its side.
            stream.ReadTimeout = 5000;
            Assert.Equal(0, stream.Read(new byte[1], 0, 1));
            // The end of the stream adds no further frame.
            Assert.Single(frames);
            listener.Stop();
        }

        [Fact]
        public void Receiver_Close_ends_a_read_that_waits_for_data()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            using var receiver = new Receiver("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
            using var peer = listener.AcceptTcpClient();
            // Gives the receiver time to start waiting on its read before Close is called.
            Thread.Sleep(50);
            receiver.Close();

            var stream = peer.GetStream();
            stream.ReadTimeout = 5000;
            // Read returning 0 shows that Close ended the waiting read and shut the connection.
            Assert.Equal(0, stream.Read(new byte[1], 0, 1));
            listener.Stop();
        }
    }
}
