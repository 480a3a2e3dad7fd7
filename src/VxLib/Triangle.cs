using System;
using System.Collections.Generic;

namespace Vectrix3D.VxLib
{
    /// <summary>
    /// The normal field is never written here; getNormal recomputes from the current v1, v2, v3 on
    /// every call.
    /// </summary>
    public class Triangle : ITypedCloneable<Triangle>
    {
        public Vertex v1, v2, v3;
        public Vectorf4d normal;

        /// <summary>
        /// Copies only the references: the new triangle shares its three Vertex objects with t, so
        /// transforming one vertex moves both triangles.
        /// </summary>
        public Triangle(Triangle t)
            : this(t.v1, t.v2, t.v3)
        {
        }

        public Triangle(Vertex v1, Vertex v2, Vertex v3)
        {
            this.v1 = v1;
            this.v2 = v2;
            this.v3 = v3;
        }

        public Vectorf4d getNormal()
        {
            return Vectorf4d.normal(v1, v2, v3);
        }

        /// <summary>
        /// Whether the given vector is pointing towards the triangle.
        /// </summary>
        public bool facing(Vectorf4d v)
        {
            // A vector lying in the face plane gives 0 and counts as not facing.
            return facingBy(v) > 0;
        }

        /// <summary>
        /// How much in the direction of this triangle a vector is pointing.
        /// (a value between -1f and 1f)
        /// </summary>
        public float facingBy(Vectorf4d v)
        {
            return Vectorf4d.dot(getNormal(), v);
        }

        /// <summary>
        /// Bounds in x and y only; z is ignored.
        /// </summary>
        public Pointf2d convexMin2d()
        {
            return new Pointf2d(Mathf.Min(Mathf.Min(v1.x, v2.x), v3.x),
                                Mathf.Min(Mathf.Min(v1.y, v2.y), v3.y));
        }

        public Pointf2d convexMax2d()
        {
            return new Pointf2d(Mathf.Max(Mathf.Max(v1.x, v2.x), v3.x),
                                Mathf.Max(Mathf.Max(v1.y, v2.y), v3.y));
        }

        public Pointf4d getCentrePoint()
        {
            return new Pointf4d(v1 
                  + v2
                  + v3) / 3f;
        }

        /// <summary>
        /// Flips the face of this triangle by swapping the two parallel triangle edges.
        /// No need to swap normals since these are calculated dynamically as necessary. 
        /// </summary>
        public void flip()
        {
            // Swapping v1 and v2 reverses the vertex order, which getNormal reads on each call.
            Utils.swap(ref v1, ref v2);
        }

        public bool has(Vertex v)
        {
            return v.Equals(v1) || v.Equals(v2) || v.Equals(v3);
        }

        public bool consistsOf(Vertex v1, Vertex v2, Vertex v3)
        {
            // Order does not matter, and a repeated argument also passes, e.g. consistsOf(a, a, b)
            // is true for the triangle (a, b, c).
            return has(v1) && has(v2) && has(v3);
        }

        public Triangle clone()
        {
            return new Triangle(this);
        }

        public Triangle cloneRemap(Dictionary<Vertex, Vertex> map)
        {
            // Every vertex must be a key in map, or the indexer throws KeyNotFoundException.
            return new Triangle(
                map[v1],
                map[v2],
                map[v3]
            );
        }
    }
}
