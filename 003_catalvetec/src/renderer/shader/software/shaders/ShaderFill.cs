/*
 * Radial gradient shader node. Inside the ring between the inner and outer radii, it blends from
 * the inner colour to the outer colour by distance from the centre. Everywhere else it returns a
 * new default point.
 */
using ca.talvetec.math;


namespace ca.talvetec.renderer.shader.software.shaders
{
    public class ShaderFill : ShaderTreeItem
    {
        public Point OuterColour;
        public Point InnerColour;
        public Point Centre;

        public double OuterRadius;
        public double InnerRadius;

        public ShaderFill()
            :
            base()
        {
            OuterColour = new Point();
            InnerColour = new Point();
            Centre = new Point(0.5, 0.5);

            InnerRadius = 0.0;
            OuterRadius = 0.5;
        }

        public override Point Process(double x, double y, System.Collections.Generic.List<Point> input)
        {
            double distance = System.Math.Sqrt((x - Centre.x) * (x - Centre.x) + (y - Centre.y) * (y - Centre.y));

            if(distance >= InnerRadius && distance <= OuterRadius)
            {
                // With the defaults (centre 0.5, radii 0 and 0.5), a point 0.25 from the centre
                // gives 0.5, an even mix of both colours.
                distance = (distance - InnerRadius) / (OuterRadius - InnerRadius);
                return OuterColour * distance + InnerColour * (1.0 - distance);
            }

            return new Point();
        }
    }
}
