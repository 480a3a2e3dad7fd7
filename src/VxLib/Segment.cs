using System.Collections.Generic;

namespace Vectrix3D.VxLib
{
    /// <summary>
    /// A segment between two vertices.
    /// </summary>
    public class Segment : ITypedCloneable<Segment>
    {
        /// <summary>The first end point.</summary>
        public Vertex v1;

        /// <summary>The second end point.</summary>
        public Vertex v2;

        /// <summary>
        /// Copies another Segment.
        /// </summary>
        public Segment(Segment s)
            : this(s.v1, s.v2)
        {
        }

        /// <summary>
        /// Construct a segment between the given vertices.
        /// The <see cref="Vertex"/>es will be referenced directly; not copied. 
        /// </summary>
        public Segment(Vertex v1, Vertex v2)
        {
            this.v1 = v1;
            this.v2 = v2;
        }
        
        /// <summary>
        /// Clones this segment.
        /// </summary>
        public Segment clone()
        {
            // The clone shares the same Vertex objects as this segment.
            return new Segment(this);
        }

        public Segment cloneRemap(Dictionary<Vertex, Vertex> map)
        {
            // Both end points must be keys in the map, or the dictionary indexer throws
            // KeyNotFoundException. The new segment points at the mapped vertices.
            return new Segment(map[v1], map[v2]);
        }
    }
}
