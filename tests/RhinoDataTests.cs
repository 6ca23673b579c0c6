/*
 * Checks how the Rhino-side body wrappers are built from a data-layer body. RhinoBody and its
 * Duplicate are tested, then RhinoGeneralBody's derived shape, then RhinoMacroBody's shared lists.
 * Every case starts from one helper that fixes the box and dimensions, so each expected value can
 * be worked out by hand.
 */
using System.Linq;
using Rhino.Geometry;
using RhinoData;
using Xunit;

namespace Tests
{
    public class RhinoDataTests
    {
        /// <summary>
        /// Only the first keypoints entries are kept, so a small count can drop joints that later
        /// code indexes. The eight corners span x 0 to 2, y 0 to 1 and z 0 to 2, in mixed order.
        /// </summary>
        internal static RhinoBody Body(int id, int keypoints = 34)
        {
            var dto = DataTests.Body(id);
            dto.Keypoints = dto.Keypoints.Take(keypoints).ToArray();
            dto.BoundingBox = [new(0, 0, 0), new(2, 1, 0), new(0, 1, 0), new(2, 0, 0), new(0, 0, 2), new(2, 1, 2), new(0, 1, 2), new(2, 0, 2)];
            dto.Dimensions = new Data.Geometry.Vector3d(0.6f, 0.4f, 1.8f);
            return new RhinoBody(dto);
        }

        [Fact]
        public void RhinoBody_takes_the_dto_and_Duplicate_copies_every_list()
        {
            var body = Body(4);
            Assert.Equal(new Point3d(1, 0, 0), body.Position);
            Assert.Equal(34, body.Keypoints.Count);
            Assert.Equal(new Quaternion(0.8f, 0, 0, 0.6f), body.GlobalRootOrientation);
            Assert.Equal(new Quaternion(1, 0, 0, 0), body.LocalOrientationPerJoint[0]);

            // Writing to the copy's lists must leave the original's first keypoint at (0, 0, 1)
            // and its covariance at two entries.
            var copy = body.Duplicate();
            copy.Keypoints[0] = new Point3d(9, 9, 9);
            copy.PositionCovariance.Add(3);
            Assert.Equal(new Point3d(0, 0, 1), body.Keypoints[0]);
            Assert.Equal(2, body.PositionCovariance.Count);
            Assert.Equal(body.GlobalRootOrientation, copy.GlobalRootOrientation);
        }

        [Fact]
        public void GeneralBody_takes_axis_radius_and_column_from_the_corners()
        {
            var general = new RhinoGeneralBody(Body(1));
            // The axis runs through the footprint centre (1, 0.5) from z 0 to z 2. The expected
            // radius 0.2 and column height 1.8 follow the set dimensions rather than the corner
            // box.
            Assert.Equal(new Line(new Point3d(1, 0.5, 0), new Point3d(1, 0.5, 2)), general.CenterAxis);
            Assert.Equal(0.2, general.Radius, 6);
            Assert.Equal(new Point3d(1, 0.5, 0), general.BoundingColumn.BasePlane.Origin);
            Assert.Equal(1.8, general.BoundingColumn.TotalHeight, 6);
            // Keypoints 5 and 12 sit at x = 5 and x = 12.
            Assert.Equal(new Vector3d(1, 0, 0), general.Orientation);

            // With 12 keypoints the list ends at index 11, so keypoint 12 is missing and the
            // orientation is expected to be the zero vector.
            Assert.Equal(Vector3d.Zero, new RhinoGeneralBody(Body(1, 12)).Orientation);
        }

        [Fact]
        public void MacroBody_shares_its_lists_until_duplicated()
        {
            var body = Body(2);
            var macro = new RhinoMacroBody(body);
            Assert.Same(body.Keypoints, macro.Keypoints);
            var copy = macro.Duplicate();
            Assert.NotSame(macro.Keypoints, copy.Keypoints);
            Assert.Equal(macro.Keypoints, copy.Keypoints);
            Assert.Equal(body.GlobalRootOrientation, copy.GlobalRootOrientation);
        }
    }
}
