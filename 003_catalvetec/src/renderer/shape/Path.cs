/*
 * A shape whose outline is held in a BezierPath, which starts empty and can be replaced only by
 * subclasses or code in the same assembly.
 */
using ca.talvetec.math;
using ca.talvetec.math.bezier;

namespace ca.talvetec.renderer.shape
{
    public class Path : Shape
    {
        public BezierPath BezierPath { get; protected internal set; }
        public Path()
            : base()
        {
            BezierPath = new BezierPath();
        }
	}
}
