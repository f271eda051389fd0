/*
 * Base for drawable objects: each shape owns a material, which can be replaced, and a 4 by 4
 * transform matrix, which cannot. Position, rotation and scale are not stored separately; every
 * getter and setter goes straight through to that matrix, so subclasses that read mMatrix see the
 * same state.
 */
using ca.talvetec.math;

namespace ca.talvetec.renderer
{
    public class Shape
    {
        protected Material mMaterial;
        protected Matrix mMatrix;

        public Material Material
        {
            get { return mMaterial; }
            set { mMaterial = value; }
        }

        /// <summary>
        /// Only a getter: the transform changes through the Set methods or through methods called
        /// on the returned matrix.
        /// </summary>
        public Matrix Matrix
        {
            get { return mMatrix; }
        }

        public Shape()
        {
            mMaterial = new Material();
            mMatrix = new Matrix(4, 4);
        }

        public Point GetPosition()
        {
            return Matrix.Translation;
        }

        public Point GetRotation()
        {
            return Matrix.Rotation;
        }

        public Point GetScale()
        {
            return Matrix.ScaleValue;
        }

        public void SetPosition(Point position)
        {
            Matrix.Translate(position);
        }

        public void SetPosition(double x, double y, double z)
        {
            Matrix.Translate(x, y, z);
        }

        public void SetRotation(Point rotation)
        {
            Matrix.Rotate(rotation);
        }

        public void SetRotation(double x, double y, double z)
        {
            Matrix.Rotate(x, y, z);
        }

        public void SetScale(Point scale)
        {
            Matrix.Scale(scale);
        }

        public void SetScale(double x, double y, double z)
        {
            Matrix.Scale(x, y, z);
        }
    }
}
