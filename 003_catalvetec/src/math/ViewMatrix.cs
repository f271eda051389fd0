namespace ca.talvetec.math
{
  using System;

  public static class ViewMatrix
  {
    /// <summary>
    /// Right handed perspective projection (depth 0..1), laid out like the other 4x4 matrices (translation in MMatrix[12..14])
    /// </summary>
    /// <param name="fov">vertical field of view in degrees</param>
    /// <param name="aspect">width / height</param>
    /// <param name="near">near plane distance</param>
    /// <param name="far">far plane distance</param>
    /// <returns>projection matrix</returns>
    public static Matrix Perspective(double fov, double aspect, double near, double far)
    {
      Matrix matrix = new Matrix(4, 4);
      double yScale = 1.0 / Math.Tan(fov * Math.PI / 360.0);

      matrix.MMatrix[0] = yScale / aspect;
      matrix.MMatrix[5] = yScale;
      matrix.MMatrix[10] = far / (near - far);
      matrix.MMatrix[11] = -1;
      matrix.MMatrix[14] = near * far / (near - far);
      matrix.MMatrix[15] = 0;

      return matrix;
    }
  }
}
