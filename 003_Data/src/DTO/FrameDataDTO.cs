/*
 * Defines the MessagePack payloads exchanged around each frame. Every payload carries a timestamp,
 * and most carry the detected bodies, adding a mesh, the RCS location and orientation, text
 * messages or an image depending on the peer. Each Key index fixes a property's position in the
 * serialized form, so renumbering a key breaks data written or read by the other side.
 * FrameDataDTO is the type Receiver deserializes from each length-prefixed frame.
 */
using System.Collections.Generic;
using MessagePack;

namespace Data.DTO
{
    /// <summary>
    /// Bodies here are produced by FrameData.ToDTO, which has already dropped bodies whose tracking
    /// state is OFF.
    /// </summary>
    [MessagePackObject]
    public class FrameDataDTO
    {
        [Key(0)] public ulong Timestamp { get; set; }

        [Key(1)] public List<Body> Bodies { get; set; }
    }


    /// <summary>
    /// Key order differs between these types: here the mesh comes at key 2 and the RCS pose at keys
    /// 3 and 4.
    /// </summary>
    [MessagePackObject]
    public class FrameDataUnityDTO
    {
        [Key(0)] public ulong Timestamp { get; set; }

        [Key(1)] public List<Body> Bodies { get; set; }

        [Key(2)] public Geometry.Mesh Mesh { get; set; }

        [Key(3)] public Geometry.Vector3d RCSLocation { get; set; }

        [Key(4)] public Geometry.Quaternion RCSOrientation { get; set; }
    }

    [MessagePackObject]
    public class GrasshopperInputData
    {
        [Key(0)] public ulong Timestamp { get; set; }

        [Key(1)] public List<Body> Bodies { get; set; }

        [Key(2)] public string PyMessage { get; set; }

        [Key(3)] public Geometry.Vector3d RCSLocation { get; set; }

        [Key(4)] public Geometry.Quaternion RCSOrientation { get; set; }
    }

    [MessagePackObject]
    public class GrasshopperOutputData
    {
        [Key(0)] public ulong Timestamp { get; set; }

        [Key(1)] public Geometry.Mesh Mesh { get; set; }

        [Key(2)] public string Message { get; set; }
    }

    /// <summary>
    /// Unlike the other input types, Bodies sits at key 3 here, after the RCS pose at keys 1 and 2.
    /// </summary>
    [MessagePackObject]
    public class PythonInputData
    {
        [Key(0)] public ulong Timestamp { get; set; }

        [Key(1)] public Geometry.Vector3d RCSLocation { get; set; }

        [Key(2)] public Geometry.Quaternion RCSOrientation { get; set; }

        [Key(3)] public List<Body> Bodies { get; set; }

        /// <summary>
        /// Raw image bytes; their encoding is not fixed by this type.
        /// </summary>
        [Key(4)] public byte[] Image { get; set; }
    }

    [MessagePackObject]
    public class PythonOutputData
    {
        [Key(0)] public ulong Timestamp { get; set; }

        [Key(1)] public string Message { get; set; }
    }

    [MessagePackObject]
    public class UnityOutputData
    {
        [Key(0)] public Geometry.Vector3d RCSLocation { get; set; }

        [Key(1)] public Geometry.Quaternion RCSOrientation { get; set; }
    }
}
