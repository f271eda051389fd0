/*
 * Keeps a ca.talvetec.math.Matrix (4x4, translation at [12..14], rotation in degrees, scale held
 * apart from the cells) and the XNA matrix built from it. Both use row vectors with the same cell
 * order, so XMatrix is the scale followed by the matrix. With Invert set, XMatrix is the inverse,
 * which turns a camera's placement into a view matrix; the Get methods still read the placement.
 */
using ca.talvetec.math;

namespace ca.talvetec.xna
{
	public class XnaMatrix
	{
		/// <summary>
		/// The matrix to hand to XNA (effects, World/View/Projection).
		/// </summary>
		public Microsoft.Xna.Framework.Matrix XMatrix;

		/// <summary>
		/// Makes XMatrix the inverse of the matrix, for view matrices.
		/// </summary>
		public bool Invert
		{
			get { return mInvert; }
			set
			{
				mInvert = value;
				Update();
			}
		}

		private bool mInvert;
		private Matrix mMatrix;

		//---------------------------------------------------------

		public XnaMatrix()
		{
			mMatrix = new Matrix(4, 4);
			mInvert = false;
			Update();
		}

		//---------------------------------------------------------

		private void Update()
		{
			double[] m = mMatrix.MMatrix;
			Point s = mMatrix.ScaleValue;

			XMatrix = new Microsoft.Xna.Framework.Matrix(
				(float)(m[0] * s.x), (float)(m[1] * s.x), (float)(m[2] * s.x), (float)(m[3] * s.x),
				(float)(m[4] * s.y), (float)(m[5] * s.y), (float)(m[6] * s.y), (float)(m[7] * s.y),
				(float)(m[8] * s.z), (float)(m[9] * s.z), (float)(m[10] * s.z), (float)(m[11] * s.z),
				(float)m[12], (float)m[13], (float)m[14], (float)m[15]);

			if (mInvert)
			{
				XMatrix = Microsoft.Xna.Framework.Matrix.Invert(XMatrix);
			}
		}

		/// <summary>
		/// Takes a copy of matrix, its rotation and scale included.
		/// </summary>
		public void SetMatrix(Matrix matrix)
		{
			mMatrix = new Matrix(matrix);
			Update();
		}

		/// <summary>
		/// Returns a copy of the matrix.
		/// </summary>
		public Matrix GetMatrix()
		{
			return new Matrix(mMatrix);
		}

		public Point GetTranslation()
		{
			return mMatrix.Translation;
		}

		/// <summary>
		/// The angles, in degrees, of the last Rotate.
		/// </summary>
		public Point GetRotation()
		{
			return new Point(mMatrix.Rotation);
		}

		public Point GetScale()
		{
			return new Point(mMatrix.ScaleValue);
		}

		/// <summary>
		/// The third row of the matrix: the back of a model placed by PointAt.
		/// </summary>
		public Point GetDirection()
		{
			return mMatrix.Direction;
		}

		/// <summary>
		/// Sets the translation, keeping rotation and scale.
		/// </summary>
		public void Translate(Point point)
		{
			mMatrix.Translate(point);
			Update();
		}

		public void Translate(double x, double y, double z)
		{
			mMatrix.Translate(x, y, z);
			Update();
		}

		/// <summary>
		/// Sets the rotation from angles in degrees about x, y and z, keeping translation and
		/// scale.
		/// </summary>
		public void Rotate(Point point)
		{
			mMatrix.Rotate(point);
			Update();
		}

		public void Rotate(double x, double y, double z)
		{
			mMatrix.Rotate(x, y, z);
			Update();
		}

		public void Scale(Point point)
		{
			mMatrix.Scale(point);
			Update();
		}

		public void Scale(double x, double y, double z)
		{
			mMatrix.Scale(x, y, z);
			Update();
		}

		/// <summary>
		/// Places the matrix at eye, facing target, with y up.
		/// </summary>
		public void PointAt(Point eye, Point target)
		{
			mMatrix.PointAt(eye, target);
			Update();
		}
	}
}
