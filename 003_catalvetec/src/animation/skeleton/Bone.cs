/*
 * A named skeleton bone with an offset point and a 4x4 bone matrix; TransformedMatrix starts
 * unset.
 */
using ca.talvetec.math;

namespace ca.talvetec.animation.skeleton
{
	public class Bone
	{
		public string	Name;
		public Point	Offset;
		public Matrix	BoneMatrix;
		public Matrix	TransformedMatrix;
		
		public Bone()
		{
			Offset = new Point();
			BoneMatrix = new Matrix(4,4);
		}
	}
}
