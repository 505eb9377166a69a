/*
 * Checks the three GarnoViaInfo helpers on small integer points and angles, where the expected
 * results can be worked by hand, including straight, degenerate and vertical cases.
 */
namespace Tests {
    using System.Drawing;
    using DicomDirCorrectionAndBurning;
    using Xunit;

    public class GarnoViaInfoTests {
        [Fact]
        public void CalculeAngleGivesTheAngleAtC() {
            // The vectors from (1,0) to the other points are (-1,0) and (0,1), so the right angle
            // is at the second point; 6 is the decimal precision of the comparison.
            Assert.Equal(90, GarnoViaInfo.CalculeAngle(new Point(0, 0), new Point(1, 0), new Point(1, 1)), 6);
        }

        [Fact]
        public void CalculeAngleGives180ForAStraightLineAndZeroForAPointOnC() {
            Assert.Equal(180, GarnoViaInfo.CalculeAngle(new Point(0, 0), new Point(2, 3), new Point(4, 6)));
            // The first two points coincide, and the expected result for that degenerate vertex is
            // 0.
            Assert.Equal(0, GarnoViaInfo.CalculeAngle(new Point(1, 1), new Point(1, 1), new Point(3, 0)));
        }

        [Fact]
        public void CalculeAngleScolioseGivesTheAngleBetweenSlopes() {
            Assert.Equal(45, GarnoViaInfo.CalculeAngleScoliose(new Point(0, 0), new Point(1, 1), new Point(0, 0), new Point(1, 0)), 4);
        }

        [Fact]
        public void CalculeAngleScolioseHandlesVerticalSegments() {
            Point o = new Point(0, 0), up = new Point(0, 1);
            Assert.Equal(90, GarnoViaInfo.CalculeAngleScoliose(o, up, o, new Point(1, 0)), 4);
            Assert.Equal(0, GarnoViaInfo.CalculeAngleScoliose(o, up, new Point(3, 0), new Point(3, 5)), 4);
            // The segment (0,0)-(1,2) lies at atan(2), about 63.435 degrees, which is 26.565
            // degrees from the vertical.
            Assert.Equal(26.565051, GarnoViaInfo.CalculeAngleScoliose(o, up, o, new Point(1, 2)), 4);
        }

        [Fact]
        public void RetAngleEtComplementAngleShowsADifferentPositiveSecondAngle() {
            Assert.Equal("30º (25º)", GarnoViaInfo.RetAngleEtComplementAngle(30, 25));
            Assert.Equal("30º", GarnoViaInfo.RetAngleEtComplementAngle(30, 0));
            Assert.Equal("30º", GarnoViaInfo.RetAngleEtComplementAngle(30, 30));
        }
    }
}
