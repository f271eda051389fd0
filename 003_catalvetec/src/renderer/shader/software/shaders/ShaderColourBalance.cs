/*
 * Adjusts the first input colour in HSL space. Hue, Lightness and Saturation are each nominally
 * -1..1: a positive value moves its channel toward its upper bound and a negative value moves it
 * toward zero, in proportion to the remaining distance. Each channel is then clamped and the
 * colour converted back to RGB.
 */
using System;
using System.Collections.Generic;

using ca.talvetec.math;
using ca.talvetec.math.image;

namespace ca.talvetec.renderer.shader.software.shaders {
	public class ShaderColourBalance : ShaderTreeItem {
		public double Hue;
		public double Saturation;
		public double Lightness;

		public ShaderColourBalance() {
			Hue = 0.0;
			Lightness = 0.0;
			Saturation = 0.0;
		}

		public override Point Process(double x, double y, List<Point> input) {
			if(input.Count > 0) {
				Point hsl = Colour.RGB2HSL(input[0]);

				// hsl.x = Ramping between 360 0
				if(Hue > 0.0) {
					// Example: hue 120 with Hue 0.5 moves half of the remaining 240 degrees,
					// giving 240.
					hsl.x += (1.0 - (hsl.x / 360.0)) * Hue * 360.0;
					hsl.x = Math.Min(Math.Max(hsl.x, 0.0), 360.0);
				}
				else if(Hue < 0.0) {
					hsl.x += (hsl.x / 360.0) * Hue * 360.0;
					hsl.x = Math.Min(Math.Max(hsl.x, 0.0), 360.0);
				}

				if(Lightness > 0.0) {
					hsl.z += (1.0 - hsl.z) * Lightness;
					hsl.z = Math.Min(Math.Max(hsl.z, 0.0), 1.0);
				}
				else if(Lightness < 0.0) {
					hsl.z += (hsl.z) * Lightness;
					hsl.z = Math.Min(Math.Max(hsl.z, 0.0), 1.0);
				}

				if(Saturation > 0.0) {
					hsl.y += (1.0 - hsl.y) * Saturation;
					hsl.y = Math.Min(Math.Max(hsl.y, 0.0), 1.0);
				}
				else if(Saturation < 0.0) {
					hsl.y += (hsl.y) * Saturation;
					hsl.y = Math.Min(Math.Max(hsl.y, 0.0), 1.0);
				}

				return Colour.HSL2RGB(hsl) + new Point(0, 0, 0, input[0].w);
			}

			// No input gives a default Point.
			return new Point();
		}
	}
}
