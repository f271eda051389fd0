/*
 * Holds one light's settings as public fields, with defaults set in the constructor: an enabled,
 * shadow-casting white point light. AttenuationFactor turns a distance into an intensity
 * multiplier. It is the reciprocal of constant + linear × d + squared × d², so the default
 * Attenuation of (1, 0, 0) gives a factor of 1 at every distance.
 */
using ca.talvetec.math;
using ca.talvetec.math.random;

namespace ca.talvetec.renderer
{   
    public class Light
    {   
        public enum LightSourceType
        {   
            Point,
            Area,
            Directional
        }   
        
        // General properties
        public bool                 Enabled;
        public LightSourceType      LightType;
        public Point                Position;
        public Point                Area;

        public int                  Samples;
        public Point                Attenuation;        // x = constant, y = linear, z = squared
        
        // Spotlight properties
        public Point                Direction;
        public double               Cutoff;
        public double               Exponent;

        // Colour
        public Point                Colour;
        public bool                 CastShadow;

        public Light ()
        {   
            Enabled = true;
            LightType = LightSourceType.Point;
            
            Position = new Point ();
            Area = new Point ();

            Attenuation = new Point (1, 0, 0);
            Samples = 3;

            Direction = new Point ();
            Cutoff = 45;
            Exponent = 1;

            Colour = new Point (1, 1, 1);
            CastShadow = true;
        }   

        public double AttenuationFactor (double distance)
        {   
            // For example, Attenuation (1, 0.5, 0.25) at distance 2 gives 1 + 1 + 1 = 3, so the
            // factor is 1/3.
            double              atten = Attenuation.x + Attenuation.y * distance + Attenuation.z * (distance * distance);

            // A sum of zero or less returns 1, which avoids a division by zero or a negative
            // factor.
            return (atten > 0 ? 1 / atten : 1);
        }   
    }
}
