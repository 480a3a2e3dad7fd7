/*
 * A mutable 3D vector with an extra w component. The arithmetic operators build new vectors
 * through the three-argument constructor, so their w is always 0 whatever the inputs.
 * applyTransform, perspectiveDivide and the instance normalize change this object in place and
 * return it for chaining. The static normalize works on a clone so that its argument is left
 * unchanged.
 */
namespace Vectrix3D.VxLib
{
    public class Vectorf4d : ITypedCloneable<Vectorf4d>
    {
        /// <summary>
        /// w survives the copy constructor, clone and applyTransform, but every operator resets it
        /// to 0.
        /// </summary>
        public float x, y, z, w;

        // constructors

        public Vectorf4d()
            : this(0, 0, 0, 0)
        {
        }

        public Vectorf4d(float x, float y, float z)
            : this(x, y, z, 0)
        {
        }

        public Vectorf4d(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        /// <summary>
        /// Only x, y and z are taken from the point; w becomes 0.
        /// </summary>
        public Vectorf4d(Pointf4d p)
            : this(p.x, p.y, p.z)
        {
        }

        public Vectorf4d(Vectorf4d v)
            : this(v.x, v.y, v.z, v.w)
        {
        }

        // operations

        public static Vectorf4d operator +(Vectorf4d v1, Vectorf4d v2)
        {
            return new Vectorf4d(
                v1.x + v2.x,
                v1.y + v2.y,
                v1.z + v2.z
                );
        }

        public static Vectorf4d operator -(Vectorf4d v1, Vectorf4d v2)
        {
            return new Vectorf4d(
                v1.x - v2.x,
                v1.y - v2.y,
                v1.z - v2.z
                );
        }

        public static Vectorf4d operator -(Vectorf4d v)
        {
            return new Vectorf4d(
                -v.x,
                -v.y,
                -v.z
                );
        }

        public static Vectorf4d operator *(float s, Vectorf4d v)
        {
            return new Vectorf4d(
                s * v.x,
                s * v.y,
                s * v.z
                );
        }

        public static Vectorf4d operator *(Vectorf4d v, float s)
        {
            return s * v;
        }

        /// <summary>
        /// Divides the scalar by each component in turn, the reverse of the division operator
        /// below.
        /// </summary>
        public static Vectorf4d operator /(float s, Vectorf4d v)
        {
            return new Vectorf4d(
                s / v.x,
                s / v.y,
                s / v.z
                );
        }

        public static Vectorf4d operator /(Vectorf4d v, float s)
        {
            return new Vectorf4d(
                v.x / s,
                v.y / s,
                v.z / s
                );
        }

        public Vectorf4d applyTransform(Matrixf4d m)
        {
            // The product is built in a temporary so that all four components come from the
            // original values before any of them is overwritten.
            Vectorf4d v = m * this;
            x = v.x; y = v.y; z = v.z; w = v.w;
            return this;
        }

        public Vectorf4d perspectiveDivide()
        {
            // Only x and y are divided, and z and w keep their values. A w of 0 is treated as 1,
            // so the vector stays as it is. For example, (4, 6, z, 2) becomes (2, 3, z, 2).
            x /= (w == 0) ? 1 : w;
            y /= (w == 0) ? 1 : w;
            return this;
        }

        public float length()
        {
            return Mathf.Sqrt(x * x + y * y + z * z);
        }

        public float lengthSquared()
        {
            return x * x + y * y + z * z;
        }

        public Vectorf4d normalize()
        {
            // The reciprocal is computed once and applied three times. For a zero-length vector it
            // is infinite and the components become NaN.
            float rcLength = 1 / length();
            x *= rcLength; y *= rcLength; z *= rcLength;
            return this;
        }

        public static Vectorf4d cross(Vectorf4d v1, Vectorf4d v2)
        {
            // For Right × Up this gives (0 - 0, 0 - 0, 1 - 0) = (0, 0, 1), which is Back.
            return new Vectorf4d(
                v1.y * v2.z - v2.y * v1.z,
                v1.z * v2.x - v2.z * v1.x,
                v1.x * v2.y - v2.x * v1.y
                );
        }

        public static Vectorf4d normal(Pointf4d p1, Pointf4d p2, Pointf4d p3)
        {
            // Both edges start at p1. Swapping any two of the points flips the direction of the
            // normal.
            return cross(p2 - p1, p3 - p1).normalize();
        }

        public static float lengthOf(Vectorf4d v)
        {
            return v.length();
        }

        public static Vectorf4d normalize(Vectorf4d v)
        {
            // Unlike the instance method, this clones first, so v is not modified.
            return v.clone().normalize();
        }

        public static Vectorf4d reflection(Vectorf4d v, Vectorf4d normal)
        {
            // Computes 2n(n·v) − v, which assumes normal has unit length. For v = (1,1,0) and n =
            // (0,1,0), dot is 1 and the result is (0,2,0) − (1,1,0) = (-1,1,0).
            return 2 * normal * dot(normal, v) - v;
        }

        public static Vectorf4d projection(Vectorf4d v1, Vectorf4d v2)
        {
            // Computes (v1·v2 / |v2|²) v2. For v1 = (3,4,0) and v2 = (2,0,0): 6 / 4 = 1.5, which
            // gives (3,0,0).
            return dot(v1, v2) / v2.lengthSquared() * v2;
        }

        public static float dot(Vectorf4d v1, Vectorf4d v2)
        {
            return v1.x * v2.x + v1.y * v2.y + v1.z * v2.z;
        }

        // shorthands

        public static Vectorf4d ZeroVector()
        {
            return new Vectorf4d(0, 0, 0);
        }

        public static Vectorf4d Right()
        {
            return new Vectorf4d(1, 0, 0);
        }

        public static Vectorf4d Left()
        {
            return new Vectorf4d(-1, 0, 0);
        }

        public static Vectorf4d Up()
        {
            return new Vectorf4d(0, 1, 0);
        }

        public static Vectorf4d Down()
        {
            return new Vectorf4d(0, -1, 0);
        }

        public static Vectorf4d Back()
        {
            return new Vectorf4d(0, 0, 1);
        }

        /// <summary>
        /// Forward is −z and Back is +z.
        /// </summary>
        public static Vectorf4d Forward()
        {
            return new Vectorf4d(0, 0, -1);
        }

        public override string ToString()
        {
            return
                "Vectorf4d" + '(' + x + ':' + y + ':' + z + ':' + w + ')';
        }

        // ITypedCloneable

        public Vectorf4d clone()
        {
            // Unlike the operators, the copy keeps w.
            return new Vectorf4d(this);
        }
    }
}
