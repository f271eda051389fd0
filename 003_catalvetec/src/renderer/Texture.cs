/*
 * Base texture whose GetColour returns null unless a subclass overrides it.
 */
using ca.talvetec.math;

namespace ca.talvetec.renderer
{
    public class Texture
    {
        public virtual Point GetColour (double u, double v)
        {
            return (null);
        }
    }
}
