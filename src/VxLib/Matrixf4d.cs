/*
 * Builds and applies 4x4 homogeneous transforms on top of the general Matrix type. Static
 * factories make translations, scalings, rotations and base changes. The instance methods
 * translate, rotate and scale premultiply, so a chain of calls applies its steps in the order they
 * are written. The operators multiply two matrices or map a point or vector, where the fourth
 * component decides how much of the translation column is added. The inverse is computed by
 * Gauss-Jordan elimination on a copy.
 */
using System;

namespace Vectrix3D.VxLib
{
    /// <summary>
    /// A 4x4 transform matrix over homogeneous points and vectors.
    /// </summary>
    public class Matrixf4d : Matrix, ITypedCloneable<Matrixf4d>
    {
        /// <summary>
        /// The base constructor only sets the shape. Every factory below starts from this identity
        /// and overwrites just the entries it needs.
        /// </summary>
        public Matrixf4d() : base(4, 4)
        {
            resetToIdentity();
        }
        /// <summary>
        /// Wraps a general Matrix through the base constructor. clone and the matrix product use it
        /// to turn a plain Matrix back into this type.
        /// </summary>
        private Matrixf4d(Matrix m) : base(m)
        {
        }
        /// <summary>Row by row.</summary>
        public Matrixf4d(float m00, float m01, float m02, float m03,
                         float m10, float m11, float m12, float m13,
                         float m20, float m21, float m22, float m23,
                         float m30, float m31, float m32, float m33) : base(4, 4)
        {
            // Flattens the sixteen arguments row by row. For each index k, k / 4 is the row and k
            // % 4 is the column, so k = 6 lands in row 1, column 2 (m12).
            float[] m = { m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33 };
            for (int k = 0; k < 16; k++) this[k / 4, k % 4] = m[k];
        }

        public static Matrixf4d identity()
        {
            return new Matrixf4d();
        }
        public static Matrixf4d translation(float x, float y, float z)
        {
            Matrixf4d m = new Matrixf4d();
            // The offsets go in the last column. A point with w = 1 gets them added, and a vector
            // with w = 0 is not moved.
            m[0, 3] = x; m[1, 3] = y; m[2, 3] = z;
            return m;
        }
        public static Matrixf4d translation(Vectorf4d v)
        {
            return translation(v.x, v.y, v.z);
        }
        public static Matrixf4d translation(Pointf4d p)
        {
            return translation(p.x, p.y, p.z);
        }
        /// <summary>The translation that moves the origin to the given point.</summary>
        public static Matrixf4d translationTo(Pointf4d p)
        {
            return translation(p);
        }
        public static Matrixf4d scaling(float x, float y, float z)
        {
            Matrixf4d m = new Matrixf4d();
            // Only the diagonal changes, so each axis is scaled on its own and the translation
            // column stays zero.
            m[0, 0] = x; m[1, 1] = y; m[2, 2] = z;
            return m;
        }
        public static Matrixf4d scaling(Vectorf4d v)
        {
            return scaling(v.x, v.y, v.z);
        }
        /// <summary>Right-handed rotation about an axis through the origin.</summary>
        public static Matrixf4d rotation(float rad, Vectorf4d axis)
        {
            // Normalizing first means the length of the axis does not matter. An axis of (0, 0, 5)
            // rotates exactly like (0, 0, 1).
            Vectorf4d a = Vectorf4d.normalize(axis);
            // These are the rotation-about-an-axis terms, with t = 1 - cos. For a quarter turn
            // about +z, c = 0 and s = 1, so the first column becomes (0, 1, 0) and the x axis maps
            // onto y.
            float c = Mathf.Cos(rad), s = Mathf.Sin(rad), t = 1 - c;
            return new Matrixf4d(
                t * a.x * a.x + c,       t * a.x * a.y - s * a.z, t * a.x * a.z + s * a.y, 0,
                t * a.x * a.y + s * a.z, t * a.y * a.y + c,       t * a.y * a.z - s * a.x, 0,
                t * a.x * a.z - s * a.y, t * a.y * a.z + s * a.x, t * a.z * a.z + c,       0,
                0,                       0,                       0,                       1);
        }
        /// <summary>Right-handed rotation about the axis through the given point.</summary>
        public static Matrixf4d rotation(float rad, Vectorf4d axis, Pointf4d point)
        {
            // The rightmost factor acts first: it moves the pivot point to the origin, rotates,
            // then moves back. Turning the origin by pi about an up axis through (10, 0, 0) gives
            // (20, 0, 0).
            return translation(point) * rotation(rad, axis) * translation(-point);
        }
        /// <summary>The matrix whose first three columns are the given base vectors.</summary>
        public static Matrixf4d fromBase(Vectorf4d a, Vectorf4d b, Vectorf4d c)
        {
            // The base vectors become the columns, so the unit x, y and z directions map onto a, b
            // and c. The fourth column stays zero, which means no translation.
            return new Matrixf4d(
                a.x, b.x, c.x, 0,
                a.y, b.y, c.y, 0,
                a.z, b.z, c.z, 0,
                0,   0,   0,   1);
        }

        // each of these applies one more transform after this one
        public Matrixf4d translate(Vectorf4d v)
        {
            // Premultiplying puts the new transform to the left of this one, so it acts on a point
            // after everything this matrix already does. For example,
            // scaling(2,3,4).rotate(...).translate(...) scales first and translates last.
            return translation(v) * this;
        }
        public Matrixf4d translate(float x, float y, float z)
        {
            return translation(x, y, z) * this;
        }
        public Matrixf4d rotate(float rad, Vectorf4d axis)
        {
            return rotation(rad, axis) * this;
        }
        public Matrixf4d scale(Vectorf4d v)
        {
            return scaling(v) * this;
        }

        public static Matrixf4d operator *(Matrixf4d m1, Matrixf4d m2)
        {
            // Both operands are cast to Matrix so that the general product is used rather than
            // this operator calling itself. The result is then wrapped back into a Matrixf4d.
            return new Matrixf4d((Matrix)m1 * (Matrix)m2);
        }
        public static Pointf4d operator *(Matrixf4d m, Pointf4d p)
        {
            // The point's w multiplies the translation column, so for a point with w = 1 the
            // offsets are added once.
            return new Pointf4d(
                m[0, 0] * p.x + m[0, 1] * p.y + m[0, 2] * p.z + m[0, 3] * p.w,
                m[1, 0] * p.x + m[1, 1] * p.y + m[1, 2] * p.z + m[1, 3] * p.w,
                m[2, 0] * p.x + m[2, 1] * p.y + m[2, 2] * p.z + m[2, 3] * p.w,
                m[3, 0] * p.x + m[3, 1] * p.y + m[3, 2] * p.z + m[3, 3] * p.w);
        }
        public static Vectorf4d operator *(Matrixf4d m, Vectorf4d v)
        {
            // Uses the same arithmetic as for points. A vector's w scales the translation column,
            // and a direction with w = 0 stays untranslated.
            return new Vectorf4d(
                m[0, 0] * v.x + m[0, 1] * v.y + m[0, 2] * v.z + m[0, 3] * v.w,
                m[1, 0] * v.x + m[1, 1] * v.y + m[1, 2] * v.z + m[1, 3] * v.w,
                m[2, 0] * v.x + m[2, 1] * v.y + m[2, 2] * v.z + m[2, 3] * v.w,
                m[3, 0] * v.x + m[3, 1] * v.y + m[3, 2] * v.z + m[3, 3] * v.w);
        }

        /// <summary>Gauss-Jordan elimination with partial pivoting.</summary>
        public Matrixf4d inverse()
        {
            // Works on a clone so this matrix is left unchanged. Every row operation is applied to
            // both a and inv, so when a has become the identity, inv holds the inverse.
            Matrixf4d a = clone(), inv = new Matrixf4d();
            for (int c = 0; c < 4; c++)
            {
                // Partial pivoting picks the row at or below c with the largest absolute value in
                // column c, which keeps the division below from using a tiny pivot.
                int p = c;
                for (int r = c + 1; r < 4; r++)
                    if (Mathf.Abs(a[r, c]) > Mathf.Abs(a[p, c])) p = r;
                // If the largest candidate is zero, the whole column below the diagonal is zero
                // and the matrix is singular. scaling(1, 0, 1) fails here at column 1.
                if (a[p, c] == 0) throw new Exception("Matrix not invertible");
                for (int k = 0; k < 4; k++)
                {
                    // Swaps the pivot row into place in both matrices, so that a and inv stay in
                    // step.
                    float t = a[c, k]; a[c, k] = a[p, k]; a[p, k] = t;
                    t = inv[c, k]; inv[c, k] = inv[p, k]; inv[p, k] = t;
                }
                // Divides the pivot row by its pivot so that a[c, c] becomes 1.
                float d = 1 / a[c, c];
                for (int k = 0; k < 4; k++) { a[c, k] *= d; inv[c, k] *= d; }
                // Clears column c in every other row, both above and below, so a reaches the
                // identity directly without a back-substitution pass.
                for (int r = 0; r < 4; r++)
                {
                    if (r == c) continue;
                    float f = a[r, c];
                    for (int k = 0; k < 4; k++) { a[r, k] -= f * a[c, k]; inv[r, k] -= f * inv[c, k]; }
                }
            }
            return inv;
        }
        public Matrixf4d clone()
        {
            return new Matrixf4d(this);
        }
        public void resetToIdentity()
        {
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++) this[r, c] = (r == c) ? 1 : 0;
        }
        /// <summary>The translation part.</summary>
        public Pointf4d getOffset()
        {
            // Reads the translation column of the upper three rows.
            return new Pointf4d(this[0, 3], this[1, 3], this[2, 3]);
        }
        /// <summary>The lengths of the three axis columns.</summary>
        public Vectorf4d getScaling()
        {
            // Each length is taken from a column of the upper 3x3 block. A rotation applied after
            // a scaling keeps those lengths, so scaling(2,3,4) followed by a rotation about the up
            // axis still reports 2 for x.
            return new Vectorf4d(
                new Vectorf4d(this[0, 0], this[1, 0], this[2, 0]).length(),
                new Vectorf4d(this[0, 1], this[1, 1], this[2, 1]).length(),
                new Vectorf4d(this[0, 2], this[1, 2], this[2, 2]).length());
        }
    }
}
