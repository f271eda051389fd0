using ca.talvetec.math;

namespace ca.talvetec.resource.filters
{
    /// <summary>
    /// Blending of two colours: per-channel blend functions, and factor blending in the manner of
    /// a graphics pipeline, where the result is src × srcFactor + dst × dstFactor.
    /// </summary>
    public static class FilterBlend
    {
        /// <summary>
        /// Combines one channel of two colours.
        /// </summary>
        public delegate double BlendFunction(double src, double dst);

        /// <summary>
        /// The factor each colour is multiplied by in Blend. Colour factors work per channel;
        /// alpha factors use the w channel of src or dst.
        /// </summary>
        public enum BlendType
        {
            Zero,
            One,
            SrcColour,
            OneMinusSrcColour,
            DstColour,
            OneMinusDstColour,
            SrcAlpha,
            OneMinusSrcAlpha,
            DstAlpha,
            OneMinusDstAlpha
        }

        public static double Add(double src, double dst)
        {
            return src + dst;
        }

        public static Point Blend(Point src, BlendType srcType, Point dst, BlendType dstType)
        {
            return src * GetFactor(srcType, src, dst) + dst * GetFactor(dstType, src, dst);
        }

        private static Point GetFactor(BlendType type, Point src, Point dst)
        {
            switch (type)
            {
                case BlendType.Zero:
                    return new Point(0, 0, 0, 0);
                case BlendType.SrcColour:
                    return new Point(src);
                case BlendType.OneMinusSrcColour:
                    return new Point(1 - src.x, 1 - src.y, 1 - src.z, 1 - src.w);
                case BlendType.DstColour:
                    return new Point(dst);
                case BlendType.OneMinusDstColour:
                    return new Point(1 - dst.x, 1 - dst.y, 1 - dst.z, 1 - dst.w);
                case BlendType.SrcAlpha:
                    return new Point(src.w, src.w, src.w, src.w);
                case BlendType.OneMinusSrcAlpha:
                    return new Point(1 - src.w, 1 - src.w, 1 - src.w, 1 - src.w);
                case BlendType.DstAlpha:
                    return new Point(dst.w, dst.w, dst.w, dst.w);
                case BlendType.OneMinusDstAlpha:
                    return new Point(1 - dst.w, 1 - dst.w, 1 - dst.w, 1 - dst.w);
                default:
                    return new Point(1, 1, 1, 1);
            }
        }
    }
}
