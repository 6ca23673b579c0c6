using System;
using System.Text.Json.Serialization;
using Data.DTO.Enum;
using Data.Geometry;
using MessagePack;

namespace Data.DTO
{
    /// <summary>
    /// Key numbers fix the wire layout; the property order in source does not. Changing a key
    /// breaks compatibility with existing clients.
    /// </summary>
    [MessagePackObject]
    public class Body
    {
        /// 2 : Unique ID initialized by the SDK
        [Key(1)] public string UniqueObjectId { get; set; }

        /// 3 : Action state of the object
        [Key(2)] public OBJECT_ACTION_STATE ActionState { get; set; }

        /// 1 : Identification number (unique ID created when an object is detected through the ZED SDK’s object detection function)
        [Key(0)] public int Id { get; set; }

        /// 4 : 3D position of the object centroid (unit : meters, positive Z pointing away from the camera) (metric limitations : lateral axis X 200m, depth axis Z 35m, vertical axis Y 10m)
        [Key(3)] public Vector3d Position { get; set; }

        /// 5 : Velocity of the object
        [Key(4)] public Vector3d Velocity { get; set; }

        /// 6 : the covariance matrix of the 3D position
        [Key(5)] public float[] PositionCovariance { get; set; }

        /// 7 : Confidence value of the detection
        [Key(6)] public float Confidence { get; set; }

        /// 8 : The 3D head position
        [Key(7)] public Vector3d HeadPosition { get; set; }

        /// 9 : 3D dimensions of the object
        [Key(8)] public Vector3d Dimensions { get; set; }

        /// 10 :  3D bounding box corners
        [Key(9)] public Vector3d[] BoundingBox { get; set; }

        /// 11 : Head bounding box 3D
        [Key(10)] public Vector3d[] HeadBoundingBox { get; set; }

        /// 12 : The keypoint representation of the skeleton 3D keypoints
        [Key(11)] public Vector3d[] Keypoints { get; set; }

        /// 13 : keypoints confidence
        [Key(12)] public float[] KeypointConfidence { get; set; }

        /// 14 :  Array containing all the local position of each joint of the skeleton
        [Key(13)] public Vector3d[] LocalPositionPerJoint { get; set; }

        /// 15 : Array containing all the local orientation of each joint of the skeleton
        [Key(14)] public Quaternion[] LocalOrientationPerJoint { get; set; }

        /// 16 : Global root orientation of the skeleton
        [Key(15)] public Quaternion GlobalRootOrientation { get; set; }

        /// 2D keypoints of the skeleton
        [JsonIgnore]
        [IgnoreMember]
        public Vector2d[] Keypoints2D { get; set; }

        /// <summary>
        /// This is local state only. It is never serialized, so receivers always see the default
        /// OFF.
        /// </summary>
        [JsonIgnore]
        [IgnoreMember]
        public OBJECT_TRACKING_STATE TrackingState { get; set; }


        /// <summary>
        /// Maps the body from camera space into the given transform's space in place. The arrays
        /// must be non-null or Array.ConvertAll throws.
        /// </summary>
        public void CorrectBody(Transform transform)
        {
            Position = transform.TransformPoint(Position);
            // Velocity is a direction: it is scaled and rotated, never shifted by Position.
            Velocity = transform.Rotation.Rotate(Velocity * transform.Scale);
            HeadPosition = transform.TransformPoint(HeadPosition);
            // Dimensions are scaled only, not rotated or shifted.
            Dimensions *= transform.Scale;
            BoundingBox = Array.ConvertAll(BoundingBox, point => transform.TransformPoint(point));
            HeadBoundingBox = Array.ConvertAll(HeadBoundingBox, point => transform.TransformPoint(point));
            Keypoints = Array.ConvertAll(Keypoints, point => transform.TransformPoint(point));
            // Local joint positions are offsets from the parent joint, so they get no translation.
            LocalPositionPerJoint = Array.ConvertAll(LocalPositionPerJoint, point => transform.Rotation.Rotate(point * transform.Scale));
            // The transform rotation is applied after the root orientation, mapping it into the
            // transform's space.
            GlobalRootOrientation = transform.Rotation * GlobalRootOrientation;
        }
    }
}
