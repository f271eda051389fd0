/*
 * Builds a sharpen kernel as a Matrix. It holds intensity at the centre and strength on the centre
 * row and column, fading linearly with distance from the centre, and zero elsewhere.
 */
using ca.talvetec.math;

namespace ca.talvetec.resource.filters
{
    public class FilterSharpen : Filter
    {
        public FilterSharpen() : base()
        {
        }

        public Matrix CreateMatrix(int radius, double strength, double intensity)
        {
            return CreateMatrix(radius, radius, strength, intensity);
        }
        
        public Matrix CreateMatrix(int hSharp, int vSharp, double strength, double intensity)
        {
            // An even size is raised by one so the kernel has a single centre cell; 0 becomes 1.
            if (hSharp%2 == 0) hSharp++;
            if (vSharp%2 == 0) vSharp++;

            // Rows follow the vertical size and columns follow the horizontal size.
            Matrix result = new Matrix( vSharp, hSharp);
            int vCenter = (vSharp-1)>>1;
            int hCenter = (hSharp-1)>>1;

            for (int vi = 0; vi < vSharp; ++vi)
            {
                int vCenterOffset = vi - vCenter;
                if (vCenterOffset < 0) vCenterOffset *= -1;

                for (int hi = 0; hi < hSharp; ++hi)
                {
                    int hCenterOffset = hi - hCenter;
                    if (hCenterOffset < 0) hCenterOffset *= -1;

                    double value;

                    if (hCenterOffset == 0 && vCenterOffset == 0)
                    {
                        value = intensity;
                    }
                    else if (hCenterOffset == 0 || vCenterOffset == 0)
                    {
                        // The weight falls off with distance over vCenter + hCenter. For a 5×5
                        // kernel that sum is 4, so distance 1 gives 0.75 × strength and distance 2
                        // gives 0.5 × strength. A 1×1 kernel never reaches this line, so there is
                        // no division by zero.
                        value = (1.0 - (double)(vCenterOffset + hCenterOffset) / (double)(vCenter + hCenter)) * strength;
                    }
                    else
                    {
                        value = 0;
                    }

                    result.SetValue(vi, hi, value);
                }
            }
            
            return result;
        }
    }
}
