/*
 * A shape holding one triangle, whose three corner vertices are also added to the shape's vertex
 * list.
 */
namespace Vectrix3D.VxLib{
public class TriangleShape : Shape{
	public TriangleShape(Vertex v1, Vertex v2, Vertex v3){
		Vertices.Add(v1);
		Vertices.Add(v2);
		Vertices.Add(v3);
		Triangles.Add(new Triangle(v1, v2, v3));
		properties["label"].Value = "Triangle";
	}
	public TriangleShape(TriangleShape ts) : base(ts){
	}

	public override Shape clone() {
		return new TriangleShape(this);
	}
}
}
