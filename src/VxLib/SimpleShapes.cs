/*
 * Builds fixed wireframe and solid primitives from listed vertices rather than from a parametric
 * grid. Each vertex-list constructor adds the vertices and their segments or triangles in a fixed
 * order. The size-based constructors chain to it with unit-square or unit-cube corners, then scale
 * and shift the result with applyTransform. SimpleGridShape instead appends one SegmentShape per
 * grid line.
 */
namespace Vectrix3D.VxLib{
public sealed class SimpleBox2dShape : CompositeShape{
	public SimpleBox2dShape(float xSide, float ySide) : 
		this(new Vertex(0, 0, 0), 
			new Vertex(1, 0, 0), 
			new Vertex(1, 1, 0), 
			new Vertex(0, 1, 0)){
		// The unit corners are scaled by the two sides and then shifted by half of each in x and
		// y.
		applyTransform(Matrixf4d.identity().
			scale(new Vectorf4d(xSide, ySide, 1)).
			translate(new Vectorf4d(-xSide/2, -ySide/2, 0)));
	}
	public SimpleBox2dShape(float side) : this(side, side){
	}
	public SimpleBox2dShape(Vertex v1, Vertex v2, Vertex v3, Vertex v4){
		Vertices.Add(v1);
		Vertices.Add(v2);
		Vertices.Add(v3);
		Vertices.Add(v4);
		// The segments close the loop v1-v2-v3-v4-v1, so the order of the four vertices sets the
		// outline.
		Segments.Add(new Segment(v1, v2));
		Segments.Add(new Segment(v2, v3));
		Segments.Add(new Segment(v3, v4));
		Segments.Add(new Segment(v4, v1));
		properties["label"].Value = "SimpleBox2d";
	}
	private SimpleBox2dShape(SimpleBox2dShape sb) : base(sb){
	}

	public override Shape clone() {
		return new SimpleBox2dShape(this);
	}
}
public sealed class SimpleBox3dShape : CompositeShape{
	public SimpleBox3dShape(float xSide, float ySide, float zSide) : 
		this(new Vertex(0, 0, 0), 
			new Vertex(1, 0, 0), 
			new Vertex(1, 1, 0), 
			new Vertex(0, 1, 0), 
			new Vertex(0, 0, 1), 
			new Vertex(1, 0, 1), 
			new Vertex(1, 1, 1), 
			new Vertex(0, 1, 1)){
		applyTransform(Matrixf4d.identity().
			scale(new Vectorf4d(xSide, ySide, zSide)).
			translate(new Vectorf4d(-xSide/2, -ySide/2, -zSide/2)));
	}
	public SimpleBox3dShape(float side) : this(side, side, side){
	}
	public SimpleBox3dShape(Vertex v1, Vertex v2, Vertex v3, Vertex v4, 
		Vertex v5, Vertex v6, Vertex v7, Vertex v8){
		Vertices.Add(v1);
		Vertices.Add(v2);
		Vertices.Add(v3);
		Vertices.Add(v4);
		Vertices.Add(v5);
		Vertices.Add(v6);
		Vertices.Add(v7);
		Vertices.Add(v8);
		// The first four edges ring v1 to v4, the next four ring v5 to v8, and the last four join
		// matching corners of the two rings, 12 edges in all.
		Segments.Add(new Segment(v1, v2));
		Segments.Add(new Segment(v2, v3));
		Segments.Add(new Segment(v3, v4));
		Segments.Add(new Segment(v4, v1));
		Segments.Add(new Segment(v5, v6));
		Segments.Add(new Segment(v6, v7));
		Segments.Add(new Segment(v7, v8));
		Segments.Add(new Segment(v8, v5));
		Segments.Add(new Segment(v1, v5));
		Segments.Add(new Segment(v2, v6));
		Segments.Add(new Segment(v3, v7));
		Segments.Add(new Segment(v4, v8));
		properties["label"].Value = "SimpleBox3d";
	}
	private SimpleBox3dShape(SimpleBox3dShape sb) : base(sb){
	}

	public override Shape clone() {
		return new SimpleBox3dShape(this);
	}
}
public sealed class SimpleGridShape : CompositeShape{
	/// <summary>
	/// Draws res + 1 lines in each direction, spaced side/res apart from 0 to side, not centred.
	/// For example, side = 10 and res = 2 give lines at 0, 5 and 10, six segments in all. res must
	/// be positive, since zero makes the first offset 0/0.
	/// </summary>
	public SimpleGridShape(float side, int res){
		for(int i=0; i <= res; i++){
			append(new SegmentShape(new Vertex(i * side / res, 0, 0), new Vertex(i * side / res, side, 0)));
			append(new SegmentShape(new Vertex(0, i * side / res, 0), new Vertex(side, i * side / res, 0)));
		}
		properties["label"].Value = "SimpleGrid";
	}
	private SimpleGridShape(SimpleGridShape sg) : base(sg){}
	public override Shape clone() {
		return new SimpleGridShape(this);
	}
}

public sealed class SimpleCubeShape : CompositeShape{
	private SimpleCubeShape(SimpleCubeShape sc) : base(sc){
	}
	public SimpleCubeShape(float side) : this(side, side, side){
	}
	public SimpleCubeShape(float x, float y, float z) : this (
		new Vertex(0, 0, 0), 
		new Vertex(1, 0, 0), 
		new Vertex(1, 1, 0), 
		new Vertex(0, 1, 0),
		new Vertex(0, 0, 1), 
		new Vertex(1, 0, 1), 
		new Vertex(1, 1, 1), 
		new Vertex(0, 1, 1)){
		applyTransform(Matrixf4d.scaling(new Vectorf4d(x, y, z)).translate(new Vectorf4d(-x/2, -y/2, -z/2)));
	}
	public SimpleCubeShape(Vertex v1, Vertex v2, Vertex v3, Vertex v4, 
		Vertex v5, Vertex v6, Vertex v7, Vertex v8){
		Vertices.Add(v1);
		Vertices.Add(v2);
		Vertices.Add(v3);
		Vertices.Add(v4);
		Vertices.Add(v5);
		Vertices.Add(v6);
		Vertices.Add(v7);
		Vertices.Add(v8);
		// Two triangles per face, twelve in all. On the unit corners, the right-hand cross product
		// of each triangle's first two edges points out of the cube: (v1, v4, v3) gives (0, 0, -1)
		// and (v5, v6, v7) gives (0, 0, 1).
		Triangles.Add(new Triangle(v1, v4, v3));
		Triangles.Add(new Triangle(v1, v3, v2));

		Triangles.Add(new Triangle(v5, v6, v7));
		Triangles.Add(new Triangle(v5, v7, v8));

		Triangles.Add(new Triangle(v8, v7, v3));
		Triangles.Add(new Triangle(v8, v3, v4));
		
		Triangles.Add(new Triangle(v2, v6, v5));
		Triangles.Add(new Triangle(v2, v5, v1));
		
		Triangles.Add(new Triangle(v7, v6, v2));
		Triangles.Add(new Triangle(v7, v2, v3));
		
		Triangles.Add(new Triangle(v1, v5, v8));
		Triangles.Add(new Triangle(v1, v8, v4));
		
		
		properties["label"].Value = "SimpleCube";
	}
	/// <summary>
	/// Colours follow the order in which vertices were added, so index 0 is the (0, 0, 0) corner
	/// and index 6 the (1, 1, 1) corner. It returns this so the call can be chained onto the
	/// constructor.
	/// </summary>
	public SimpleCubeShape asColorCube(){
		Vertices[0].color = ARGB.fromColor(System.Drawing.Color.Black);
		Vertices[1].color = ARGB.fromColor(System.Drawing.Color.Blue);
		Vertices[2].color = ARGB.fromColor(System.Drawing.Color.Fuchsia);
		Vertices[3].color = ARGB.fromColor(System.Drawing.Color.Red);
		Vertices[4].color = ARGB.fromColor(System.Drawing.Color.Green);
		Vertices[5].color = ARGB.fromColor(System.Drawing.Color.Aqua);
		Vertices[6].color = ARGB.fromColor(System.Drawing.Color.White);
		Vertices[7].color = ARGB.fromColor(System.Drawing.Color.Yellow);
		properties["label"].Value = "ColorCube";
		return this;
	}

	public override Shape clone() {
		return new SimpleCubeShape(this);
	}
}
}
