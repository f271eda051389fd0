/*
 * Combines the points from a shader node's inputs into one point. When BlendFunction is MaskBlack
 * or MaskWhite, it builds a mask: the brightness of the first input becomes the alpha of the
 * second. Any other BlendFunction is applied to each colour channel, folding the inputs from left
 * to right. With no BlendFunction, FilterBlend.Blend folds the inputs using SrcBlendType and
 * DstBlendType.
 */
using System.Xml.Serialization;
using ca.talvetec.math;
using ca.talvetec.resource.filters;

namespace ca.talvetec.renderer.shader.software.shaders
{
    public class ShaderBlend : ShaderTreeItem
    {
        //----------------------------------------------------------------------
        // Public Members
        //----------------------------------------------------------------------

        public FilterBlend.BlendFunction       BlendFunction;
        public FilterBlend.BlendType           SrcBlendType;
        public FilterBlend.BlendType           DstBlendType;

        public ShaderBlend()
        {
            // A null BlendFunction sends Process to the FilterBlend.Blend path, which here uses
            // One for both blend types.
            BlendFunction   = null;
            SrcBlendType    = FilterBlend.BlendType.One;
            DstBlendType    = FilterBlend.BlendType.One;
        }

        //----------------------------------------------------------------------
        // Parser Blocks
        //----------------------------------------------------------------------

        public override Point Process(double x, double y, System.Collections.Generic.List<ca.talvetec.math.Point> input)
        {
            Point result = null;

            // Delegate equality matches these two static methods, so the mask branch runs before
            // the generic path would call them.
            if (BlendFunction == MaskBlack || BlendFunction == MaskWhite)
            {
                if (input.Count > 0)
                {
                    // The mean of the first input's RGB becomes the mask value: (0.3, 0.6, 0.9)
                    // gives about 0.6, and MaskWhite turns that into 0.4.
                    double avg = (input[0].x + input[0].y + input[0].z) * 0.333333;
                    if (BlendFunction == MaskWhite) avg = 1.0 - avg;

                    // The mask is put on the second input's colour, or on the first input's own
                    // colour when it is the only one.
                    if (input.Count >= 2)
                    {
                        result = new Point(input[1]);
                        result.w = avg;
                    }
                    else
                    {
                        result = new Point(input[0]);
                        result.w = avg;
                    }
                    return result;
                }
            }

            // Fewer than two inputs reach no branch below, so result stays null; that includes a
            // mask request with an empty list.
            if (BlendFunction != null && input.Count >= 2)
            {
                // Each channel is premultiplied by its input's w. The result's w is fixed at 1, so
                // the running result is never weighted again.
                result = new Point(BlendFunction(input[0].x * input[0].w,   input[1].x * input[1].w) ,
                                    BlendFunction(input[0].y * input[0].w,  input[1].y * input[1].w) ,
                                    BlendFunction(input[0].z * input[0].w,  input[1].z * input[1].w) ,
                                    1);

                for(int i = 2; i < input.Count; ++i)
                {
                    result.SetPoint(    BlendFunction(result.x,  input[i].x * input[i].w) ,
                                        BlendFunction(result.y,  input[i].y * input[i].w) ,
                                        BlendFunction(result.z,  input[i].z * input[i].w) ,
                                        1);
                }
            }
            else if (input.Count >= 2)
            {
                // Inputs are folded left to right, with the accumulated result always passed as
                // the source.
                result = FilterBlend.Blend(input[0], SrcBlendType, input[1], DstBlendType);
                for(int i = 2; i < input.Count; ++i)
                {
                    result = FilterBlend.Blend(result, SrcBlendType, input[i], DstBlendType);
                }
            }

            return result;
        }


        //----------------------------------------------------------------------
        // Blending Functions
        //----------------------------------------------------------------------

        public static double MaskBlack(double src, double dst)
        {
            // As a plain blend function this keeps the source. In Process it only chooses the
            // plain-brightness mask.
            return src;
        }
        
        /// <summary>
        /// Keeps the destination. In Process it chooses the inverted-brightness mask.
        /// </summary>
        public static double MaskWhite(double src, double dst)
        {
            return dst;
        }
    }
}
