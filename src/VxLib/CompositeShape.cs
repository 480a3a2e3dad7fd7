/*
 * Builds one shape from others by copying each appended shape's vertices, triangles and segments
 * into this one. appendMirror adds a copy whose triangles are flipped.
 */
namespace Vectrix3D.VxLib
{
	/// <summary>
	/// <para>A composite shape. </para>
	/// </summary>
	public class CompositeShape : Shape
	{
		public CompositeShape() { }
    	protected CompositeShape(CompositeShape cs) : base(cs) { }
		public CompositeShape append(Shape shape)
		{
			Shape cloneShape = shape.clone();
			Vertices.AddRange(cloneShape.Vertices);
			Triangles.AddRange(cloneShape.Triangles);
			Segments.AddRange(cloneShape.Segments);
			return this;
		}
		public CompositeShape appendMirror()
		{
			// flip is called on the clone, and append then adds a further clone of that flipped
			// shape.
			return append(((CompositeShape)clone()).flip());
		}
		public CompositeShape flip()
		{
			Triangles.ForEach(delegate(Triangle t) { t.flip(); });
			return this;
		}
		public override Shape clone()
		{
			return new CompositeShape(this);
		}
	}
}
