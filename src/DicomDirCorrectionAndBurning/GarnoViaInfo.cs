namespace DicomDirCorrectionAndBurning {
    using System.Drawing;

    public class GarnoViaInfo {
        //Function to find the angle between two lines
        //angle = acos((AB.AC)/(|AB|.|AC|)), avec AB.AC = (x2−x1)(x3−x1)+(y2−y1)(y3−y1) et |AB| = sqrt((x2−x1)²+(y2−y1)²).
        public static double CalculeAngle(Point p1, Point c, Point p2) {
            double angle = 0;
            // The vectors are c→p1 and c→p2, so the result is the angle at c. For
            // (0,0),(1,0),(2,0) it gives 180°. For (0,0),(1,0),(1,1) it gives 90°.
            double xcp1 = p1.X - c.X;
            double ycp1 = p1.Y - c.Y;
            double xcp2 = p2.X - c.X;
            double ycp2 = p2.Y - c.Y;
            double dot = xcp1 * xcp2 + ycp1 * ycp2;
            double lencp1 = System.Math.Sqrt(System.Math.Pow(xcp1, 2) + System.Math.Pow(ycp1, 2));
            double lencp2 = System.Math.Sqrt(System.Math.Pow(xcp2, 2) + System.Math.Pow(ycp2, 2));
            double lenProduct = lencp1 * lencp2;
            // If either point coincides with c, the length is zero and 0 is returned instead of
            // dividing by it.
            if (lenProduct == 0) {
                angle = 0;
            } else {
                angle = System.Math.Acos(System.Math.Max(-1, System.Math.Min(1, dot / lenProduct))) * 180 / System.Math.PI;
            }
            return angle;
        }
        
        public static double CalculeAngleScoliose(Point p1, Point p2, Point p3, Point p4) {
            float TOP, BOT;
            // A vertical segment has no finite slope, so a very large value is used in its place, one
            // that a float still holds when it is multiplied by the other slope.
            if (p2.X == p1.X) {
                TOP = (float)(1.5 * System.Math.Pow(10, 18));
            } else {
                TOP = (float)(p2.Y - p1.Y) / (float)(p2.X - p1.X);
            }
            if (p4.X == p3.X) {
                BOT = (float)(1.5 * System.Math.Pow(10, 18));
            } else {
                BOT = (float)(p4.Y - p3.Y) / (float)(p4.X - p3.X);
            }
            // This is the angle between the two slopes, kept in 0–90°. Slopes 1 and 0 give atan(1)
            // = 45°.
            return System.Math.Atan(System.Math.Abs((BOT - TOP) / (1 + BOT * TOP))) * 180 / System.Math.PI;
        }
        
        //Function to convert angle into string "angle (angleCalculé)"
        public static string RetAngleEtComplementAngle(int angle1, int angle2) {
            // The second angle is shown only when it is positive and differs from the first. For
            // (30, 25) the result is "30º (25º)", and for (30, 0) it is "30º".
            if ((angle1 != angle2) && (angle2 > 0)) {
                return System.Convert.ToString(angle1) + "º (" + System.Convert.ToString(angle2) + "º)";
            } else {
                return System.Convert.ToString(angle1) + "º";
            }
        }
    }
}
