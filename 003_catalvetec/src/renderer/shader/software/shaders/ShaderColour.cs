/*
 * Shader tree node that outputs a flat colour, or a gradient sampled at the pixel position,
 * optionally blended with its first input.
 */
namespace ca.talvetec.renderer.shader.software.shaders
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using ca.talvetec.common;
    using ca.talvetec.math;
    using ca.talvetec.math.image;
    using ca.talvetec.resource;
    using ca.talvetec.resource.filters;

    public class ShaderColour : ShaderTreeItem
    {
        public Point Colour;
        public Gradient Gradient;
        public FilterBlend.BlendFunction BlendFunction;

        public ShaderColour()
            : base()
        {
            this.Colour = new Point();
            this.Gradient = new Gradient();
            this.BlendFunction = new FilterBlend.BlendFunction(FilterBlend.Add);
        }

        public override Point Process(double x, double y, List<Point> input)
        {
            // A gradient with any stops takes priority over Colour. Only input[0] is used: its rgb
            // are multiplied by its w before blending channel by channel with the source, and the
            // output alpha is always 1. Without a blend function or any input, the source is
            // returned as is; in the flat-colour case that is the Colour field instance itself, so
            // a caller that changes it alters the shader.
            if (this.BlendFunction != null && input.Count > 0)
            {
                if (this.Gradient.GetNumStops() > 0)
                {
                    Point p = this.Gradient.GetColour(new Point(x, y));
                    return new Point(this.BlendFunction(input[0].x * input[0].w, p.x), this.BlendFunction(input[0].y * input[0].w, p.y), this.BlendFunction(input[0].z * input[0].w, p.z), 1.0);
                }
                else
                {
                    return new Point(this.BlendFunction(input[0].x * input[0].w, this.Colour.x), this.BlendFunction(input[0].y * input[0].w, this.Colour.y), this.BlendFunction(input[0].z * input[0].w, this.Colour.z), 1.0);
                }
            }
            else
            {
                if (this.Gradient.GetNumStops() > 0)
                    return this.Gradient.GetColour(new Point(x, y));
                else
                    return this.Colour;
            }
        }
    }
}
