/*
 * Dense float matrix stored as a rows-by-cols array, with element access, product and sum. The
 * operators check shapes with the static helpers, throw on a mismatch and return new matrices,
 * leaving both operands unchanged.
 */
using System;
using Vectrix3D.VxLib;

namespace Vectrix3D.VxLib
{
    public class Matrix
    {
        private int rows, cols;
        private float[, ] mx;
        public Matrix(int rows, int cols)
        {
            // Both dimensions must be at least 1.
            if(cols<1 || rows<1) throw new Exception("Illegal matrix dimensions");
            this.rows = rows; this.cols = cols;
            mx = new float[rows,cols];
        }
        public Matrix(Matrix m)
        {
            // Copying null leaves rows and cols at 0 and mx null, so any later indexing fails.
            if (m == null) return;
            rows = m.Rows; cols = m.Cols;
            mx = new float[rows, cols];
            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < cols; c++) mx[r, c] = m[r, c];
            }
        }
        /// <summary>
        /// The copy constructor and the operators read and write through this virtual indexer, so a
        /// subclass override affects them too.
        /// </summary>
        public virtual float this[int i, int j]
        {
            set{mx[i,j] = value;}
            get{return mx[i,j];}
        }
        public int Rows
        {
            get{return rows;}
        }
        public int Cols
        {
            get { return cols; }
        }
        /// <summary>
        /// Each result entry is the dot product of row r of m1 and column c of m2; e.g. 2x3 times
        /// 3x4 gives a 2x4 result with three terms per entry.
        /// </summary>
        public static Matrix operator* (Matrix m1, Matrix m2)
        {
            if (!isMultiplyable(m1, m2)) throw new Exception("Matrices not compliant for multiplication");
            Matrix result = new Matrix(m1.Rows, m2.Cols);
            float rowcol;
            for (int r = 0; r < m1.Rows; r++)
            {
                for (int c = 0; c < m2.Cols; c++)
                {
                    rowcol = 0;
                    for (int k = 0; k < m1.Cols; k++)
                    {
                        rowcol += m1[r, k] * m2[k, c];
                    }
                    result[r, c] = rowcol;
                }
            }
            return result;
        }
        public static Matrix operator +(Matrix m1, Matrix m2)
        {
            // Element-wise sum; the shapes must match exactly.
            if (!dimensionsMatch(m1, m2)) throw new Exception("Matrices not compliant for addition");
            Matrix m = new Matrix(m1.Rows, m1.Cols);
            for (int r = 0; r < m1.Rows; r++)
            {
                for (int c = 0; c < m1.Cols; c++) m[r, c] = m1[r, c] + m2[r, c];
            }
            return m;
        }
        public static bool isMultiplyable(Matrix m1, Matrix m2)
        {
            // Only the inner dimensions are compared; the outer ones only set the result's shape.
            return m1.Cols == m2.Rows;
        }
        public static bool dimensionsMatch(Matrix m1, Matrix m2)
        {
            return m1.Rows == m2.Rows && m1.Cols == m2.Cols;
        }
        public static bool isQuadratic(Matrix m)
        {
            return m.Rows==m.Cols;
        }
    }
}
