/*
 * Holds one frame in memory: timestamp, native image pointer, detected bodies, RCS pose and the
 * latest Python and Grasshopper messages. The RCS heading is stored as a single angle and turned
 * into a quaternion on demand. ToDTO builds the serializable form, keeping only tracked bodies,
 * because TrackingState is excluded from serialization and cannot be filtered on the receiving
 * side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Data.DTO;
using Data.Geometry;

namespace Data
{
    public class FrameData
    {
        public double RcsRotation; // rcs array direction
        public Vector3d RcsLocation = new(0, 0, 0);

        public string PythonMessage { get; set; } = string.Empty; // python message
        public string GrasshopperMessage { get; set; } = string.Empty; // grasshopper message
        
        public FrameData(ulong timestamp, nint imagePtr, List<Body> bodies)
        {
            Timestamp = timestamp;
            ImagePtr = imagePtr;
            Bodies = bodies;
        }

        public ulong Timestamp { get; set; }

        public nint ImagePtr { get; set; }

        public List<Body> Bodies { get; set; }

        /// <summary>
        /// Built from the half angle: for RcsRotation = π the third component is sin(π/2) = 1 and
        /// the fourth cos(π/2) ≈ 0.
        /// </summary>
        public Quaternion RcsQuaternion => new(
            0,
            0,
            (float)Math.Sin(RcsRotation / 2.0),
            (float)Math.Cos(RcsRotation / 2.0)
        );

        /// <summary>
        /// Builds a new list on every read; Bodies must be non-null or this throws.
        /// </summary>
        public List<Body> BodiesTracking =>
            Bodies.Where(body => body.TrackingState != DTO.Enum.OBJECT_TRACKING_STATE.OFF).ToList();

        public FrameDataDTO ToDTO()
        {
            return new FrameDataDTO
            {
                Timestamp = Timestamp,
                Bodies = Bodies.Where(body => body.TrackingState != DTO.Enum.OBJECT_TRACKING_STATE.OFF)
                    .ToList()
            };
        }
    }

    public enum ClientType
    {
        Grasshopper,
        Unity,
        Python
    }
}
