/*
 * A shape holding exactly one segment, with its two end vertices added to the shape's vertex list.
 */
namespace Vectrix3D.VxLib{
public class SegmentShape : Shape{
	public SegmentShape(Segment s) : this(s.v1, s.v2){
	}
	public SegmentShape(Vertex v1, Vertex v2){
		Vertices.Add(v1);
		Vertices.Add(v2);
		Segments.Add(new Segment(v1, v2));
		properties["label"].Value = "Segment";
	}
	public SegmentShape(SegmentShape ss) : base(ss){
	}
	public override Shape clone() {
		return new SegmentShape(this);
	}
}
}
