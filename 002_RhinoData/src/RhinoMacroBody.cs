/*
 * Keeps only the identity and skeleton members of a RhinoBody: keypoints, per-joint local
 * positions and orientations, and the root orientation. The constructor shares the source's list
 * objects, while Duplicate builds fresh ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;




namespace RhinoData
{
    ///<summary>Class that contains skeleton data of each detected tracked object</summary>
    public class RhinoMacroBody
    {
        public int Id { get; set; }
        public string UniqueObjectId { get; set; }
        public List<Point3d> Keypoints { get; set; }
        public List<Point3d> LocalPositionPerJoint { get; set; }
        public List<Quaternion> LocalOrientationPerJoint { get; set; }
        public Quaternion GlobalRootOrientation { get; set; }

        public RhinoMacroBody() { }
        public RhinoMacroBody(RhinoBody body)
        {
            if (body == null)
            {
                throw new ArgumentNullException(nameof(body));
            }

            Id = body.Id;
            UniqueObjectId = body.UniqueObjectId;
            // These assignments pass the same List references. Adding to or replacing an element
            // in one body's list is therefore seen by the RhinoBody it came from, and by every
            // other holder of that list.
            Keypoints = body.Keypoints;
            LocalPositionPerJoint = body.LocalPositionPerJoint;
            LocalOrientationPerJoint = body.LocalOrientationPerJoint;
            GlobalRootOrientation = body.GlobalRootOrientation;
        }
        /// <summary>
        /// Rebuilds each list so the copy no longer shares storage with this instance or its source
        /// RhinoBody. A null list stays null.
        /// </summary>
        public RhinoMacroBody Duplicate()
        {
            return new RhinoMacroBody
            {
                Id = Id,
                UniqueObjectId = UniqueObjectId,
                Keypoints = Keypoints?.Select(p => new Point3d(p.X, p.Y, p.Z)).ToList(), // Deep copy
                LocalPositionPerJoint = LocalPositionPerJoint?.Select(p => new Point3d(p.X, p.Y, p.Z)).ToList(), // Deep copy
                LocalOrientationPerJoint = LocalOrientationPerJoint?.Select(q => new Quaternion(q.A, q.B, q.C, q.D)).ToList(), // Deep copy
                GlobalRootOrientation = new Quaternion(GlobalRootOrientation.A, GlobalRootOrientation.B, GlobalRootOrientation.C, GlobalRootOrientation.D) // Deep copy
            };
        }
    }
}
