namespace ca.talvetec.tests.core
{
    using ca.talvetec.math;
    using Xunit;

    public class MatrixTest
    {
        [Fact]
        public void RotatesAndTranslatesAPoint()
        {
            Matrix matrix = new Matrix(4, 4);
            matrix.Rotate(0, 0, 90);
            matrix.Translate(10, 0, 0);

            Point p = matrix.ApplyTranslation(matrix.ApplyRotation(new Point(1, 0, 0)));

            Assert.Equal(10.0, p.x, 6);
            Assert.Equal(1.0, System.Math.Abs(p.y), 6);
            Assert.Equal(0.0, p.z, 6);
        }
    }
}
