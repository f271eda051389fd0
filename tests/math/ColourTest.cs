/*
 * Checks the colour conversions, gradient lookup and Phong lighting against values worked out by
 * hand. Each test builds its inputs, makes one call and compares channels of the resulting Point
 * to a fixed number of decimal places.
 */
namespace ca.talvetec.tests.math
{
    using System;
    using System.Collections.Generic;
    using ca.talvetec.math;
    using ca.talvetec.math.image;
    using ca.talvetec.math.lighting;
    using ca.talvetec.renderer;
    using Xunit;

    public class ColourTest
    {
        [Fact]
        public void ConvertsBetweenRgbHsvAndHsl()
        {
            Point orange = new Point(1, 0.5, 0);

            // For (1, 0.5, 0) the largest channel is red, so hue = 60 × (G − B) / (max − min) = 60
            // × 0.5 = 30. Saturation and value are both 1, and HSL lightness is (max + min) / 2 =
            // 0.5.
            Point hsv = Colour.RGB2HSV(orange);
            Assert.Equal(30.0, hsv.x, 9);
            Assert.Equal(1.0, hsv.y, 9);
            Assert.Equal(1.0, hsv.z, 9);

            Point hsl = Colour.RGB2HSL(orange);
            Assert.Equal(30.0, hsl.x, 9);
            Assert.Equal(1.0, hsl.y, 9);
            Assert.Equal(0.5, hsl.z, 9);

            // a hue in every sector comes back as it went in
            for (double hue = 10; hue < 360; hue += 60)
            {
                // Hues 10, 70, ..., 310 put one sample in each 60-degree sector, so every branch
                // of the hue calculation is round-tripped.
                Point rgb = Colour.HSV2RGB(new Point(hue, 0.5, 0.8));
                Assert.Equal(hue, Colour.RGB2HSV(rgb).x, 9);
                Point rgb2 = Colour.HSL2RGB(new Point(hue, 0.5, 0.4));
                Assert.Equal(hue, Colour.RGB2HSL(rgb2).x, 9);
            }

            // The sRGB curve is linear below a small threshold, so 0.001 maps to 12.92 × 0.001 =
            // 0.01292. 0.5 takes the power branch, 1.055 × 0.5^(1/2.4) − 0.055 ≈ 0.735357, which
            // is checked to only 5 places.
            Point srgb = Colour.SrgbTransformation(new Point(0.5, 0.001, 1.0));
            Assert.Equal(0.735357, srgb.x, 5);
            Assert.Equal(0.01292, srgb.y, 9);
            Point linear = Colour.SrgbReverseTransformation(srgb);
            Assert.Equal(0.5, linear.x, 9);
            Assert.Equal(0.001, linear.y, 9);
            Assert.Equal(1.0, linear.z, 9);

            Assert.Equal(0.25, Colour.InverseGamma(Colour.Gamma(new Point(0.25, 0, 0), 2.2), 2.2).x, 9);
        }

        [Fact]
        public void LinearAndRadialGradients()
        {
            Gradient gradient = new Gradient();
            gradient.AddStop(1.0, new Point(1, 1, 1, 1));
            gradient.AddStop(0.0, new Point(0, 0, 0, 1));
            gradient.AddStop(0.5, new Point(1, 0, 0, 1));

            // The stops were added out of order, yet 0.25 lands halfway between black at 0 and red
            // at 0.5, and 0.75 lands halfway between red and white at 1.
            Point quarter = gradient.GetColour(new Point(0.25, 0.9));
            Assert.Equal(0.5, quarter.x, 9);
            Assert.Equal(0.0, quarter.y, 9);
            Point threeQuarters = gradient.GetColour(new Point(0.75, 0.9));
            Assert.Equal(1.0, threeQuarters.x, 9);
            Assert.Equal(0.5, threeQuarters.y, 9);

            gradient.GradType = Gradient.GradientType.Radial;
            // In radial mode the centre (0.5, 0.5) gives the colour at stop 0. The middle of an
            // edge, half a unit away, gives the colour at stop 1.
            Assert.Equal(0.0, gradient.GetColour(new Point(0.5, 0.5)).x, 9);
            Assert.Equal(1.0, gradient.GetColour(new Point(0.5, 0.0)).y, 9);
        }

        [Fact]
        public void PhongHighlightIsSeenOnlyAlongTheMirroredLight()
        {
            // the light 2 away at 60 degrees from the normal, halved by its attenuation
            Light light = new Light();
            light.Position = new Point(-Math.Sqrt(3), 1, 0);
            light.Attenuation = new Point(1, 0.5, 0);
            Point normal = new Point(0, 1, 0);
            Point ambient = new Point(0.1, 0.1, 0.1);
            Point grey = new Point(0.5, 0.5, 0.5);

            // ambient + (diffuse 0.5 x cos 60 + specular) x 0.5
            Point mirror = Lighting.PhongReflection(new Point(Math.Sqrt(3), 1, 0), new Point(), normal, ambient, grey, grey, 1, light);
            Assert.Equal(0.1 + (0.25 + 0.5) * 0.5, mirror.x, 9);
            // Seen from the light's own position, the mirrored light direction and the view
            // direction have a dot product of −0.5. The expected value keeps only the diffuse
            // term, so no specular light is added.
            Point beside = Lighting.PhongReflection(light.Position, new Point(), normal, ambient, grey, grey, 1, light);
            Assert.Equal(0.1 + 0.25 * 0.5, beside.x, 9);
            Point list = Lighting.PhongReflection(light.Position, new Point(), normal, ambient, grey, grey, 1, new List<Light> { light });
            Assert.Equal(beside.x, list.x, 9);
        }
    }
}
