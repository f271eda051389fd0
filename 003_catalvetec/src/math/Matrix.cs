/*
 * Holds a dense row-major matrix of doubles in MMatrix, plus a scale vector and a recorded Euler
 * rotation that sit beside the elements rather than inside them. Points are transformed as row
 * vectors by point * matrix, which Transform uses: the point is first multiplied by ScaleValue,
 * and the bottom row of a 4x4 (or 3x3) carries the translation. Rotate fills the elements through
 * a private quaternion, Scale changes only ScaleValue, and Translate overwrites the translation
 * slots, so these setters do not build on one another. Inverse, the matrix product and
 * GetEulerAngle read the same layout back.
 */
namespace ca.talvetec.math
{
  using System;

  public class Matrix
  {
    /// <summary>
    /// Elements in row-major order, length NumRows * NumColumns, so entry (r, c) sits at r *
    /// NumColumns + c; for a 4x4, indices 12 to 14 hold the translation row. It is null when either
    /// dimension is zero, and every indexed member then throws NullReferenceException.
    /// </summary>
    public double[] MMatrix;

    /// <summary>
    /// Quaternion that Rotate drives and then writes into MMatrix; each matrix creates its own, and
    /// the copy constructor does not take the source's.
    /// </summary>
    private Quaternion mQuat;
    private int mNumRows;
    private int mNumColumns;

    /// <summary>
    /// rows of the matrix
    /// </summary>
    public int NumRows { get { return mNumRows; } }

    /// <summary>
    /// columns of the matrix
    /// </summary>
    public int NumColumns { get { return mNumColumns; } }

    /// <summary>
    /// Reads the translation from the last row: elements 12 to 14 of a 4x4, or 6 and 7 of a 3x3 for
    /// 2D; any other shape yields a default Point.
    /// </summary>
    public Point Translation
    {
      get
      {
        if (NumRows == NumColumns && NumRows == 4) {
          return new Point(MMatrix[12], MMatrix[13], MMatrix[14]);
        } else if (NumRows == NumColumns && NumRows == 3) {
          return new Point(MMatrix[6], MMatrix[7]);
        }

        return new Point();
      }
    }

    /// <summary>
    /// Euler angles last passed to Rotate, negated by Inverse; they are stored, not derived from
    /// MMatrix, so editing elements directly does not change them.
    /// </summary>
    public Point Rotation { get; protected set; }

    /// <summary>
    /// Scale kept outside the elements: both point products multiply the point by it before the
    /// matrix, the matrix product multiplies x, y and z componentwise, and Inverse divides by it.
    /// </summary>
    public Point ScaleValue { get; protected set; }

    /// <summary>
    /// Returns the third row of a 4x4 (elements 8 to 10) or the second row of a 3x3; after PointAt
    /// this row holds the negated forward vector.
    /// </summary>
    public Point Direction
    {
      get
      {
        if (NumRows == NumColumns && NumRows == 4) {
          return new Point(MMatrix[8], MMatrix[9], MMatrix[10]);
        } else if (NumRows == NumColumns && NumRows == 3) {
          return new Point(MMatrix[3], MMatrix[4]);
        }
        return new Point();
      }
    }

    /// <summary>
    /// Computes the determinant with closed forms up to 3x3 and Laplace expansion along row 0
    /// beyond that; size must equal the matrix's row and column count, because the closed forms
    /// index MMatrix directly as a size-wide square.
    /// </summary>
    private double GetDeterminant(Matrix matrix, int size)
    {
      // A size below 1 yields 0 rather than throwing.
      if (size < 1) {
        return 0;
      } else if (size == 1) {
        return matrix.MMatrix[0];
      } else if (size == 2) {
        return matrix.MMatrix[0] * matrix.MMatrix[3] - matrix.MMatrix[1] * matrix.MMatrix[2];
      } else if (size == 3) {
        return matrix.MMatrix[0] * matrix.MMatrix[4] * matrix.MMatrix[8]
          - matrix.MMatrix[0] * matrix.MMatrix[5] * matrix.MMatrix[7]
          - matrix.MMatrix[1] * matrix.MMatrix[3] * matrix.MMatrix[8]
          + matrix.MMatrix[1] * matrix.MMatrix[5] * matrix.MMatrix[6]
          + matrix.MMatrix[2] * matrix.MMatrix[3] * matrix.MMatrix[7]
          - matrix.MMatrix[2] * matrix.MMatrix[4] * matrix.MMatrix[6];
      } else {
        double det = 0;

        // Each term removes row 0 and column i and builds a fresh (size-1)-square minor, so the
        // work grows factorially with size.
        for (int i = 0; i < size; i++) {
          Matrix minor = new Matrix(size - 1, size - 1);

          for (int j = 0; j < size - 1; j++) {
            for (int k = 0; k < size - 1; k++) {
              // Copies row j+1 and skips column i by shifting columns at or past i one to the
              // right; for size 4 and i = 1 the minor takes columns 0, 2 and 3.
              minor.SetValue(j, k, matrix.GetValue(j + 1, k >= i ? k + 1 : k));
            }
          }

          // The sign alternates as (-1)^i, giving +, -, +, - across row 0.
          det += matrix.GetValue(0, i) * Math.Pow(-1, 0 + i) * GetDeterminant(minor, size - 1);
        }
        return det;
      }
    }

    /// <summary>
    /// Zero in either dimension leaves MMatrix null; otherwise the elements start as identity, with
    /// ones where row equals column even for a non-square shape.
    /// </summary>
    public Matrix(int numRows, int numColumns)
    {
      mNumRows = numRows;
      mNumColumns = numColumns;

      mQuat = new Quaternion();

      Rotation = new Point();
      // Every scale component starts at 1, so the point products leave points unscaled until Scale
      // is called.
      ScaleValue = new Point(1, 1, 1, 1);

      if (mNumRows == 0 || mNumColumns == 0) {
        MMatrix = null;
        return;
      }

      MMatrix = new double[mNumRows * mNumColumns];

      SetIdentity();
    }

    /// <summary>
    /// Takes the dimensions and the elements from matrix into a new array, wraps Rotation and
    /// ScaleValue in new Point objects built from the source's, and starts with a new quaternion
    /// instead of the source's.
    /// </summary>
    public Matrix(Matrix matrix)
    {
      mNumRows = matrix.mNumRows;
      mNumColumns = matrix.mNumColumns;

      mQuat = new Quaternion();

      Rotation = new Point(matrix.Rotation);
      ScaleValue = new Point(matrix.ScaleValue);

      if (mNumRows == 0 || mNumColumns == 0) {
        MMatrix = null;
        return;
      }

      MMatrix = new double[mNumRows * mNumColumns];

      int size = matrix.GetSize();
      for (int i = 0; i < size; i++) {
        MMatrix[i] = matrix.MMatrix[i];
      }
    }

    /// <summary>
    /// Flat access straight into MMatrix by row-major index, bounded only by the array itself.
    /// </summary>
    public double this[int index]
    {
      get { return MMatrix[index]; }
      set { MMatrix[index] = value;}
    }

    /// <summary>
    /// Equal when both are the same reference, or when they share dimensions and every element is
    /// exactly equal as a double. Rotation and ScaleValue are not compared, and two zero-sized
    /// matrices are equal because the loop never touches their null arrays.
    /// </summary>
    public static bool operator ==(Matrix matrix1, Matrix matrix2)
    {
      // same ref
      if (object.ReferenceEquals(matrix1, matrix2)) {
        return true;
      }

      // null check
      if (object.ReferenceEquals(matrix1, null) || object.ReferenceEquals(matrix2, null)) {
        return false;
      }

      // size check
      if (matrix1.mNumRows != matrix2.mNumRows || matrix1.mNumColumns != matrix2.mNumColumns) {
        return false;
      }

      int size = matrix1.mNumRows * matrix1.mNumColumns;
      for (int i = 0; i < size; i++) {
        if (matrix1.MMatrix[i] != matrix2.MMatrix[i]) {
          return false;
        }
      }

      return true;
    }

    public static bool operator !=(Matrix matrix1, Matrix matrix2)
    {
      // same ref
      if (object.ReferenceEquals(matrix1, matrix2)) {
        return false;
      }

      // null check
      if (object.ReferenceEquals(matrix1, null) || object.ReferenceEquals(matrix2, null)) {
        return true;
      }

      return (matrix1 == matrix2 ? false : true);
    }

    /// <summary>
    /// A dimension mismatch returns matrix1 itself rather than a new matrix, so the caller receives
    /// an alias of the operand. The sum starts with the default Rotation and unit scale.
    /// </summary>
    public static Matrix operator +(Matrix matrix1, Matrix matrix2)
    {
      // size check
      if (matrix1.mNumRows != matrix2.mNumRows || matrix1.mNumColumns != matrix2.mNumColumns) {
        return matrix1;
      }

      Matrix matrix = new Matrix(matrix1.mNumRows, matrix1.mNumColumns);
      int size = matrix.GetSize();

      for (int i = 0; i < size; i++) {
        matrix.MMatrix[i] = matrix1.MMatrix[i] + matrix2.MMatrix[i];
      }

      return matrix;
    }

    /// <summary>
    /// Same shape rule as +: a mismatch returns matrix1 unchanged; otherwise the result is a new
    /// elementwise difference.
    /// </summary>
    public static Matrix operator -(Matrix matrix1, Matrix matrix2)
    {
      // size check
      if (matrix1.mNumRows != matrix2.mNumRows || matrix1.mNumColumns != matrix2.mNumColumns) {
        return matrix1;
      }

      Matrix matrix = new Matrix(matrix1.mNumRows, matrix1.mNumColumns);
      int size = matrix.GetSize();

      for (int i = 0; i < size; i++) {
        matrix.MMatrix[i] = matrix1.MMatrix[i] - matrix2.MMatrix[i];
      }

      return matrix;
    }

    /// <summary>
    /// Row-major product C(i, j) = sum over k of matrix1(i, k) * matrix2(k, j), accepted only when
    /// both operands have identical dimensions; a mismatch returns matrix1 itself.
    /// </summary>
    public static Matrix operator *(Matrix matrix1, Matrix matrix2)
    {
      // size check
      if (matrix1.mNumRows != matrix2.mNumRows || matrix1.mNumColumns != matrix2.mNumColumns) {
        return matrix1;
      }

      Matrix matrix = new Matrix(matrix1.mNumRows, matrix1.mNumColumns);

      // The constructor set the new matrix to identity, so it must be zeroed before the sums
      // accumulate into it.
      int size = matrix.GetSize();
      for (int i = 0; i < size; i++) {
        matrix.MMatrix[i] = 0;
      }

      for (int i = 0; i < matrix.mNumRows; i++) {
        int index = i * matrix.mNumColumns;

        for (int j = 0; j < matrix.mNumColumns; j++) {
          for (int k = 0; k < matrix.mNumColumns; k++) {
            matrix.MMatrix[index + j] += matrix1.MMatrix[index + k] * matrix2.MMatrix[k * matrix.mNumColumns + j];
          }
        }
      }

      // Scales combine componentwise, e.g. (2, 1, 1) times (3, 1, 1) gives (6, 1, 1); w keeps the
      // 1 from the constructor, and the result's Rotation stays at its default.
      matrix.ScaleValue.x = matrix1.ScaleValue.x * matrix2.ScaleValue.x;
      matrix.ScaleValue.y = matrix1.ScaleValue.y * matrix2.ScaleValue.y;
      matrix.ScaleValue.z = matrix1.ScaleValue.z * matrix2.ScaleValue.z;

      return matrix;
    }

    /// <summary>
    /// Column-vector convention: output component i is row i of the matrix dotted with the scaled
    /// point, so the translation row 12 to 14 reaches only the last component. Square sizes 2, 3
    /// and 4 are handled; anything else returns the input point unscaled.
    /// </summary>
    public static Point operator *(Matrix matrix, Point point)
    {
      // size check
      if (matrix.mNumRows == matrix.mNumColumns) {
        // apply scale
        Point p = point * matrix.ScaleValue;

        // multiply matrix with point
        if (matrix.mNumRows == 4) {
          return new Point(matrix.MMatrix[0] * p.x + matrix.MMatrix[1] * p.y + matrix.MMatrix[2] * p.z + matrix.MMatrix[3] * p.w,
            matrix.MMatrix[4] * p.x + matrix.MMatrix[5] * p.y + matrix.MMatrix[6] * p.z + matrix.MMatrix[7] * p.w,
            matrix.MMatrix[8] * p.x + matrix.MMatrix[9] * p.y + matrix.MMatrix[10] * p.z + matrix.MMatrix[11] * p.w,
            matrix.MMatrix[12] * p.x + matrix.MMatrix[13] * p.y + matrix.MMatrix[14] * p.z + matrix.MMatrix[15] * p.w);
        } else if (matrix.mNumRows == 3) {
          return new Point(matrix.MMatrix[0] * p.x + matrix.MMatrix[1] * p.y + matrix.MMatrix[2] * p.z,
            matrix.MMatrix[3] * p.x + matrix.MMatrix[4] * p.y + matrix.MMatrix[5] * p.z,
            matrix.MMatrix[6] * p.x + matrix.MMatrix[7] * p.y + matrix.MMatrix[8] * p.z);
        } else if (matrix.mNumRows == 2) {
          return new Point(matrix.MMatrix[0] * p.x + matrix.MMatrix[1] * p.y,
            matrix.MMatrix[2] * p.x + matrix.MMatrix[3] * p.y);
        }
      }

      return point;
    }

    /// <summary>
    /// Row-vector convention used by Transform: output component i is column i dotted with the
    /// scaled point, so with w = 1 a 4x4 adds elements 12 to 14 as translation. A 3x3 uses z in the
    /// role of w and picks up elements 6 and 7.
    /// </summary>
    public static Point operator *(Point point, Matrix matrix)
    {
      // size check
      if (matrix.mNumRows == matrix.mNumColumns) {
        // apply scale
        Point p = point * matrix.ScaleValue;

        // multiply matrix with point
        if (matrix.mNumRows == 4) {
          return new Point(matrix.MMatrix[0] * p.x + matrix.MMatrix[4] * p.y + matrix.MMatrix[8] * p.z + matrix.MMatrix[12] * p.w,
            matrix.MMatrix[1] * p.x + matrix.MMatrix[5] * p.y + matrix.MMatrix[9] * p.z + matrix.MMatrix[13] * p.w,
            matrix.MMatrix[2] * p.x + matrix.MMatrix[6] * p.y + matrix.MMatrix[10] * p.z + matrix.MMatrix[14] * p.w,
            matrix.MMatrix[3] * p.x + matrix.MMatrix[7] * p.y + matrix.MMatrix[11] * p.z + matrix.MMatrix[15] * p.w);
        } else if (matrix.mNumRows == 3) {
          return new Point(matrix.MMatrix[0] * p.x + matrix.MMatrix[3] * p.y + matrix.MMatrix[6] * p.z,
            matrix.MMatrix[1] * p.x + matrix.MMatrix[4] * p.y + matrix.MMatrix[7] * p.z,
            matrix.MMatrix[2] * p.x + matrix.MMatrix[5] * p.y + matrix.MMatrix[8] * p.z);
        } else if (matrix.mNumRows == 2) {
          return new Point(matrix.MMatrix[0] * p.x + matrix.MMatrix[2] * p.y,
            matrix.MMatrix[1] * p.x + matrix.MMatrix[3] * p.y);
        }
      }

      return point;
    }

    /// <summary>
    /// Casts o before comparing, so any object that is not a Matrix throws InvalidCastException,
    /// while null compares unequal.
    /// </summary>
    public override bool Equals(object o)
    {
      return this == (Matrix)o;
    }

    /// <summary>
    /// A constant hash keeps equal matrices hashing alike, because == compares element values that
    /// can change.
    /// </summary>
    public override int GetHashCode()
    {
      return 0;
    }

    /// <summary>
    /// The result has swapped dimensions; element (i, j) reads source element (j, i) at i + j *
    /// mNumColumns, so a 2x3 source gives a 3x2 result.
    /// </summary>
    public Matrix Transpose()
    {
      Matrix matrix = new Matrix(mNumColumns, mNumRows);
      for (int i = 0; i < matrix.mNumRows; i++) {
        for (int j = 0; j < matrix.mNumColumns; j++) {
          matrix.SetValue(i, j, MMatrix[i + j * mNumColumns]);
        }
      }

      return matrix;
    }

    /// <summary>
    /// Inverts a 4x4 made of a rotation block, a translation row and ScaleValue by transposing the
    /// rotation rather than doing a general inverse, so the result holds only when the upper 3x3 is
    /// orthonormal. The result is always 4x4, and its column 3 keeps the identity values.
    /// </summary>
    public Matrix Inverse()
    {
      Matrix matrix = new Matrix(4, 4);

      // the inverse scales first too, so its rotation is S R^T S^-1 and the translation is scaled back
      matrix.MMatrix[0] = MMatrix[0];
      matrix.MMatrix[1] = MMatrix[4] * ScaleValue.x / ScaleValue.y;
      matrix.MMatrix[2] = MMatrix[8] * ScaleValue.x / ScaleValue.z;

      matrix.MMatrix[4] = MMatrix[1] * ScaleValue.y / ScaleValue.x;
      matrix.MMatrix[5] = MMatrix[5];
      matrix.MMatrix[6] = MMatrix[9] * ScaleValue.y / ScaleValue.z;

      matrix.MMatrix[8] = MMatrix[2] * ScaleValue.z / ScaleValue.x;
      matrix.MMatrix[9] = MMatrix[6] * ScaleValue.z / ScaleValue.y;
      matrix.MMatrix[10] = MMatrix[10];

      matrix.Rotation.x = -Rotation.x;
      matrix.Rotation.y = -Rotation.y;
      matrix.Rotation.z = -Rotation.z;

      // With identity rotation, scale (2, 1, 1) and translation (4, 0, 0), element 12 becomes -(1
      // * 4 / 2) = -2 and the inverse scale is 0.5. A point x sent to 2x + 4 therefore comes back
      // as (2x + 4) * 0.5 - 2 = x.
      matrix.MMatrix[12] = -(matrix.MMatrix[0] * MMatrix[12] / ScaleValue.x + matrix.MMatrix[4] * MMatrix[13] / ScaleValue.y + matrix.MMatrix[8] * MMatrix[14] / ScaleValue.z);
      matrix.MMatrix[13] = -(matrix.MMatrix[1] * MMatrix[12] / ScaleValue.x + matrix.MMatrix[5] * MMatrix[13] / ScaleValue.y + matrix.MMatrix[9] * MMatrix[14] / ScaleValue.z);
      matrix.MMatrix[14] = -(matrix.MMatrix[2] * MMatrix[12] / ScaleValue.x + matrix.MMatrix[6] * MMatrix[13] / ScaleValue.y + matrix.MMatrix[10] * MMatrix[14] / ScaleValue.z);

      // A zero scale component makes these reciprocals and the divisions above infinite or NaN
      // rather than throwing.
      matrix.ScaleValue.x = 1 / ScaleValue.x;
      matrix.ScaleValue.y = 1 / ScaleValue.y;
      matrix.ScaleValue.z = 1 / ScaleValue.z;

      return matrix;
    }

    /// <summary>
    /// Overwrites all 16 elements with rows right, up, negated forward and the eye position. It
    /// needs a 4x4 and leaves Rotation and ScaleValue unchanged.
    /// </summary>
    public void PointAt(Point eye, Point target)
    {
      Point forward = new Point(target.x - eye.x, target.y - eye.y, target.z - eye.z);
      forward.Normalize();

      // World up is fixed at +y, so a view direction parallel to the y axis gives a zero right
      // vector before normalization.
      Point up = new Point(0, 1, 0);
      Point right = forward.Cross(up);
      right.Normalize();

      // Up is recomputed from right and forward so the three rows stay perpendicular even when
      // forward tilts away from the horizontal.
      up = right.Cross(forward);

      MMatrix[0] = right.x;
      MMatrix[1] = right.y;
      MMatrix[2] = right.z;
      MMatrix[3] = 0;

      MMatrix[4] = up.x;
      MMatrix[5] = up.y;
      MMatrix[6] = up.z;
      MMatrix[7] = 0;

      MMatrix[8] = -forward.x;
      MMatrix[9] = -forward.y;
      MMatrix[10] = -forward.z;
      MMatrix[11] = 0;

      MMatrix[12] = eye.x;
      MMatrix[13] = eye.y;
      MMatrix[14] = eye.z;
      MMatrix[15] = 1;
    }

    public void Translate(Point point)
    {
      Translate(point.x, point.y, point.z);
    }

    /// <summary>
    /// Replaces the translation slots rather than adding to them; a 3x3 takes only x and y, and
    /// other shapes ignore the call.
    /// </summary>
    public void Translate(double x, double y, double z)
    {
      if (mNumRows == mNumColumns && mNumRows == 4) {
        MMatrix[12] = x;
        MMatrix[13] = y;
        MMatrix[14] = z;
      } else if (mNumRows == mNumColumns && mNumRows == 3) {
        MMatrix[6] = x;
        MMatrix[7] = y;
      }
    }

    public void Rotate(Point point)
    {
      Rotate(point.x, point.y, point.z);
    }

    /// <summary>
    /// Stores the angles in Rotation, then has the quaternion write its matrix form into MMatrix.
    /// </summary>
    public void Rotate(double x, double y, double z)
    {
      Rotation.SetPoint(x, y, z);
      mQuat.Rotate(x, y, z);
      mQuat.ToMatrix(MMatrix);
    }

    public void Scale(Point point)
    {
      Scale(point.x, point.y, point.z);
    }

    /// <summary>
    /// Only ScaleValue changes, with w forced to 1. The elements are untouched, and the scale takes
    /// effect when points are multiplied or the matrix is inverted or multiplied.
    /// </summary>
    public void Scale(double x, double y, double z)
    {
      ScaleValue.SetPoint(x, y, z, 1);
    }

    /// <summary>
    /// Same as point * this: scale first, then the row-vector product.
    /// </summary>
    public Point Transform(Point point)
    {
      return point * this;
    }

    /// <summary>
    /// Adds only the translation row, without scale or rotation; shapes other than 4x4 and 3x3
    /// return the point itself.
    /// </summary>
    public Point ApplyTranslation(Point point)
    {
      if (mNumRows == mNumColumns && mNumRows == 4) {
        return new Point(point.x + MMatrix[12],
          point.y + MMatrix[13],
          point.z + MMatrix[14]);
      } else if (mNumRows == mNumColumns && mNumRows == 3) {
        return new Point(point.x + MMatrix[6],
          point.y + MMatrix[7]);
      }

      return point;
    }

    /// <summary>
    /// Applies only the rotation block, in the row-vector layout that point * matrix uses, with no
    /// scale or translation; a 3x3 uses its upper 2x2 block.
    /// </summary>
    public Point ApplyRotation(Point point)
    {
      if (mNumRows == mNumColumns && mNumRows == 4) {
        return new Point(MMatrix[0] * point.x + MMatrix[4] * point.y + MMatrix[8] * point.z,
        MMatrix[1] * point.x + MMatrix[5] * point.y + MMatrix[9] * point.z,
        MMatrix[2] * point.x + MMatrix[6] * point.y + MMatrix[10] * point.z);
      } else if (mNumRows == mNumColumns && mNumRows == 3) {
        return new Point(MMatrix[0] * point.x + MMatrix[3] * point.y,
          MMatrix[1] * point.x + MMatrix[4] * point.y);
      }

      return point;
    }

    public Point ApplyScale(Point point)
    {
      return point * ScaleValue;
    }

    /// <summary>
    /// Puts 1 where row equals column and 0 elsewhere, so a 2x3 gets ones at (0, 0) and (1, 1).
    /// </summary>
    public void SetIdentity()
    {
      for (int i = 0; i < mNumRows; i++) {
        for (int j = 0; j < mNumColumns; j++) {
          if (j == i) {
            MMatrix[i * mNumColumns + j] = 1;
          } else {
            MMatrix[i * mNumColumns + j] = 0;
          }
        }
      }
    }

    public int GetSize()
    {
      return mNumRows * mNumColumns;
    }

    /// <summary>
    /// Row and column are not checked separately, so a column past the width reads into the next
    /// row; only the array bounds throw.
    /// </summary>
    public double GetValue(int row, int column)
    {
      return MMatrix[row * mNumColumns + column];
    }

    public void SetValue(int row, int column, double value)
    {
      MMatrix[row * mNumColumns + column] = value;
    }

    /// <summary>
    /// Extracts Euler angles in degrees from the upper 3x3. y comes from asin of element (0, 2), x
    /// from column 2 of rows 1 and 2, and z from row 0. Non-square or 2x2 matrices give a default
    /// Point.
    /// </summary>
    public Point GetEulerAngle()
    {
      Point angle = new Point();

      if (mNumRows == mNumColumns && mNumRows > 2) {
        double r2d = 180 / Math.PI;

        angle.y = Math.Asin(GetValue(0, 2));
        // C is never negative because asin returns -pi/2 to pi/2, so dividing both atan2 arguments
        // by it does not change the angle.
        double C = Math.Cos(angle.y);
        angle.y *= r2d;

        double rotOverC, trX;
        // Near y = ±90 degrees C approaches zero and the x and z rotations become coupled; this
        // branch fixes x at 0 and takes z from row 1.
        if (Math.Abs(C) > 0.005) {
          rotOverC = GetValue(2, 2) / C;
          trX = -GetValue(1, 2) / C;
          angle.x = Math.Atan2(trX, rotOverC) * r2d;
          rotOverC = GetValue(0, 0) / C;
          trX = -GetValue(0, 1) / C;
          angle.z = Math.Atan2(trX, rotOverC) * r2d;
        } else {
          angle.x = 0;

          rotOverC = GetValue(1, 1);
          trX = GetValue(1, 0);
          angle.z = Math.Atan2(trX, rotOverC) * r2d;
        }

        // Negative angles wrap into 0 to 360, e.g. -90 becomes 270; the small tolerance keeps
        // values like -0.000001 from turning into 360.
        if (angle.x < -0.00001) {
          angle.x += 360;
        }

        if (angle.y < -0.00001) {
          angle.y += 360;
        }

        if (angle.z < -0.00001) {
          angle.z += 360;
        }
      }

      return angle;
    }

    /// <summary>
    /// Non-square matrices report 0 instead of throwing.
    /// </summary>
    public double GetDeterminant()
    {
      if (mNumRows == mNumColumns) {
        return GetDeterminant(this, mNumRows);
      }

      return 0;
    }
  }
}
