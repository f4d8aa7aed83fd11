/*
 * Converts between degrees and radians, and turns a point into an angle in degrees.
 */
using System;

namespace SytenexMath {

	public static class Trig {

		public static double ToRadians(double deg) {
			return deg * Math.PI / 180;
		}

		public static double ToDegrees(double rad) {
			return rad * 180 / Math.PI;
		}

		//Converts a point to an angle
		public static double ToAngle(int x, int y) {
			// Atan only yields -90 to 90 degrees, so the quadrant branches shift it; for example
			// (-1,1) gives atan(-1) = -45, and adding 180 gives 135.
			double angle = Math.Atan((double)y / x) * 360 / 2 / Math.PI;
			if (x >= 0 && y >= 0) {
				return angle;
			}
			else {
				if (x < 0 && y >= 0) {
					angle = 180 + angle;
				}
				else if (x < 0 && y < 0) {
					angle = 180 + angle;
				}
				else if (x >= 0 && y < 0) {
					angle = 360 + angle;
				}
				return angle;
			}
		}
	}
}
