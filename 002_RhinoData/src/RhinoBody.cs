/*
 * Converts a Data.DTO.Body tracking record into RhinoCommon types and lets the converted body be
 * copied. The constructor builds each point or vector from its X, Y and Z, rebuilds each list, and
 * maps each quaternion with its W term first. Duplicate repeats the same copying on an existing
 * RhinoBody. RhinoGeneralBody and RhinoMacroBody are built from a RhinoBody, not from the DTO.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;

namespace RhinoData
{
    /// <summary>
    /// Body class that contains data each body that corresponds to
    /// a detected tracked object with 3D information
    /// </summary>
    public class RhinoBody
    {
        public int Id { get; set; }
        public string UniqueObjectId { get; set; }
        public Data.DTO.Enum.OBJECT_ACTION_STATE ActionState { get; set; }
        public Point3d Position { get; set; }
        public Vector3d Velocity { get; set; }
        public List<float> PositionCovariance { get; set; }
        public float Confidence { get; set; }
        public Point3d HeadPosition { get; set; }
        public Vector3d Dimensions { get; set; }
        public List<Point3d> BoundingBox { get; set; }
        public List<Point3d> HeadBoundingBox { get; set; }
        public List<Point3d> Keypoints { get; set; }
        public List<float> KeypointConfidence { get; set; }
        public List<Point3d> LocalPositionPerJoint { get; set; }
        public List<Quaternion> LocalOrientationPerJoint { get; set; }
        public Quaternion GlobalRootOrientation { get; set; }

        /// <summary>
        /// The object initializer in Duplicate needs this constructor. It leaves every list null
        /// and every geometry value at its default.
        /// </summary>
        public RhinoBody() { }

        public RhinoBody(Data.DTO.Body body)
        {
            // Fails at once on a missing DTO. The null-conditional copies below guard only the
            // list members, not the DTO itself.
            if (body == null)
            {
                throw new ArgumentNullException(nameof(body));
            }

            Id = body.Id;
            UniqueObjectId = body.UniqueObjectId;
            ActionState = body.ActionState;
            Position = new Point3d(body.Position.X, body.Position.Y, body.Position.Z);
            Velocity = new Vector3d(body.Velocity.X, body.Velocity.Y, body.Velocity.Z);
            // ToList makes a new list, so later edits to the DTO's collection do not show here. A
            // null collection stays null instead of becoming empty, so callers must check before
            // indexing.
            PositionCovariance = body.PositionCovariance?.ToList();
            Confidence = body.Confidence;
            HeadPosition = new Point3d(body.HeadPosition.X, body.HeadPosition.Y, body.HeadPosition.Z);
            Dimensions = new Vector3d(body.Dimensions.X, body.Dimensions.Y, body.Dimensions.Z);
            BoundingBox = body.BoundingBox?.Select(p => new Point3d(p.X, p.Y, p.Z)).ToList();
            HeadBoundingBox = body.HeadBoundingBox?.Select(p => new Point3d(p.X, p.Y, p.Z)).ToList();
            Keypoints = body.Keypoints?.Select(p => new Point3d(p.X, p.Y, p.Z)).ToList();
            KeypointConfidence = body.KeypointConfidence?.ToList();
            LocalPositionPerJoint = body.LocalPositionPerJoint?.Select(p => new Point3d(p.X, p.Y, p.Z)).ToList();
            // Rhino's Quaternion takes the scalar part first as A, so the DTO's W goes first and
            // X, Y, Z become B, C, D. Duplicate reads them back in the same A, B, C, D order.
            LocalOrientationPerJoint = body.LocalOrientationPerJoint?.Select(q => new Quaternion(q.W, q.X, q.Y, q.Z)).ToList();
            GlobalRootOrientation = new Quaternion(body.GlobalRootOrientation.W, body.GlobalRootOrientation.X, body.GlobalRootOrientation.Y, body.GlobalRootOrientation.Z);
        }

        /// <summary>
        /// The copy gets new List instances, so adding, removing or replacing elements in it leaves
        /// this body unchanged. Null lists stay null in the copy.
        /// </summary>
        public RhinoBody Duplicate()
        {
            return new RhinoBody
            {
                Id = Id,
                UniqueObjectId = UniqueObjectId,
                ActionState = ActionState,
                Position = new Point3d(Position.X, Position.Y, Position.Z),
                Velocity = new Vector3d(Velocity.X, Velocity.Y, Velocity.Z),
                PositionCovariance = PositionCovariance?.ToList(), // Deep copy
                Confidence = Confidence,
                HeadPosition = new Point3d(HeadPosition.X, HeadPosition.Y, HeadPosition.Z),
                Dimensions = new Vector3d(Dimensions.X, Dimensions.Y, Dimensions.Z),
                BoundingBox = BoundingBox?.Select(p => new Point3d(p.X, p.Y, p.Z)).ToList(), // Deep copy
                HeadBoundingBox = HeadBoundingBox?.Select(p => new Point3d(p.X, p.Y, p.Z)).ToList(), // Deep copy
                Keypoints = Keypoints?.Select(p => new Point3d(p.X, p.Y, p.Z)).ToList(), // Deep copy
                KeypointConfidence = KeypointConfidence?.ToList(), // Deep copy
                LocalPositionPerJoint = LocalPositionPerJoint?.Select(p => new Point3d(p.X, p.Y, p.Z)).ToList(), // Deep copy
                LocalOrientationPerJoint = LocalOrientationPerJoint?.Select(q => new Quaternion(q.A, q.B, q.C, q.D)).ToList(), // Deep copy
                GlobalRootOrientation = new Quaternion(GlobalRootOrientation.A, GlobalRootOrientation.B, GlobalRootOrientation.C, GlobalRootOrientation.D) // Deep copy
            };
        }
    }
}
