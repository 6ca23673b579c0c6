using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;




namespace RhinoData
{
    ///<summary>
    /// This class is a collection of geometric elements of a body
    /// each element can be parametrically seen but it is not a BREP but polylines and little sets of 3d vectors
    ///</summary>
    public class RhinoGeneralBody
    {
        public int Id { get; set; }
        public string UniqueObjectId { get; set; }
        public Point3d Position { get; set; }
        public Vector3d Velocity { get; set; }
        public Line CenterAxis { get; set; }
        public List<Point3d> BoundingBox { get; set; } // bounidng box contains 8 vertices (point3d) 
        public Vector3d Dimensions { get; set; }
        public Cylinder BoundingColumn { get; set; }
        public double Radius { get; set; }
        public Vector3d Orientation { get; set; } // This is a normalized direction vector

        public RhinoGeneralBody() { }


        /// <summary>
        /// Builds simplified geometry from a full body. If the box has fewer than 8 corners,
        /// CenterAxis, Radius and BoundingColumn keep their default values. If there are 12 or
        /// fewer keypoints, Orientation stays the zero vector.
        /// </summary>
        public RhinoGeneralBody(RhinoBody body)
        {
            if (body == null)
            {
                throw new ArgumentNullException(nameof(body));
            }

            Id = body.Id;
            UniqueObjectId = body.UniqueObjectId;
            Position = new Point3d(body.Position.X, body.Position.Y, body.Position.Z);
            Velocity = new Vector3d(body.Velocity.X, body.Velocity.Y, body.Velocity.Z);
            BoundingBox = body.BoundingBox?.Select(p => new Point3d(p.X, p.Y, p.Z)).ToList();
            Dimensions = new Vector3d(body.Dimensions.X, body.Dimensions.Y, body.Dimensions.Z);

            if (BoundingBox != null && BoundingBox.Count >= 8)
            {
                // Corners 0 and 1 are taken as opposite bottom corners and 4 and 5 as the matching
                // top corners. For example, corners (0,0,0) and (2,1,0) give a bottom center of
                // (1,0.5,0).
                Point3d bottomCenter = new Point3d(
                    (BoundingBox[0].X + BoundingBox[1].X) / 2.0,
                    (BoundingBox[0].Y + BoundingBox[1].Y) / 2.0,
                    BoundingBox[0].Z
                );

                Point3d topCenter = new Point3d(
                    (BoundingBox[4].X + BoundingBox[5].X) / 2.0,
                    (BoundingBox[4].Y + BoundingBox[5].Y) / 2.0,
                    BoundingBox[4].Z
                );

                CenterAxis = new Line(bottomCenter, topCenter);

                // Calculate the radius as half of the minimum of bounding box width and depth
                Radius = Math.Min(Dimensions.X, Dimensions.Y) / 2.0;

                // The column stands on bottomCenter and points along world Z with height
                // Dimensions.Z, even if CenterAxis leans. For example, dimensions 0.6 by 0.4 give
                // a radius of 0.2.
                BoundingColumn = new Cylinder(
                    new Circle(new Plane(bottomCenter, Vector3d.ZAxis), Radius),
                    Dimensions.Z
                );
            }
            // A count above 12 guarantees that index 12 exists, and so does index 5.
            if (body.Keypoints != null && body.Keypoints.Count > 12)
            {
                // Indices for Left Shoulder (5) and Right Shoulder (12)
                var leftShoulder = body.Keypoints[5];
                var rightShoulder = body.Keypoints[12];

                // Calculate the direction vector
                var direction = new Vector3d(
                    rightShoulder.X - leftShoulder.X,
                    rightShoulder.Y - leftShoulder.Y,
                    rightShoulder.Z - leftShoulder.Z
                );

                // Normalize the direction vector to get orientation
                direction.Unitize();
                // Only the direction is kept, so body size does not change the length of
                // Orientation.
                Orientation = direction;

            }

        }

        /// <summary>
        /// The copy's column is rebuilt from CenterAxis.From, Radius and Dimensions.Z rather than
        /// copied, so it always matches those three values.
        /// </summary>
        public RhinoGeneralBody Duplicate()
        {
            return new RhinoGeneralBody
            {
                Id = Id,
                UniqueObjectId = UniqueObjectId,
                Position = new Point3d(Position.X, Position.Y, Position.Z),
                Velocity = new Vector3d(Velocity.X, Velocity.Y, Velocity.Z),
                CenterAxis = new Line(CenterAxis.From, CenterAxis.To),
                BoundingBox = BoundingBox?.Select(p => new Point3d(p.X, p.Y, p.Z)).ToList(),
                Dimensions = new Vector3d(Dimensions.X, Dimensions.Y, Dimensions.Z),
                BoundingColumn = new Cylinder(new Circle(new Plane(CenterAxis.From, Vector3d.ZAxis), Radius), Dimensions.Z),
                Radius = Radius,
                Orientation = new Vector3d(Orientation.X, Orientation.Y, Orientation.Z)
            };
        }
    }
}
