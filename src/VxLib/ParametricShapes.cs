/*
 * Builds surface shapes by sampling a parametric function on a grid of (x, y) parameters in [0,
 * 1], then turning that grid into a wireframe or a triangle mesh. A subclass constructor calls
 * tesselate with itself, which calls that subclass's getVertexAt for each grid point and tags each
 * vertex with its parameter pair. triangulate then refills the shape's vertex, segment and
 * triangle lists from the grid, and applyTransform scales and places the result. The composite
 * shapes here assemble several such pieces with append.
 */
using System; 
using System.ComponentModel;
namespace Vectrix3D.VxLib{
public abstract class MeshShape : Shape{
	public enum TriangulateType{ Lines, Polygons }
	/// <summary>
	/// A jagged grid indexed [i][j]; triangulation assumes row i+1 has at least as many entries as
	/// row i.
	/// </summary>
	public Vertex[][] mesh;
	
	private TriangulateType triangulateType = TriangulateType.Polygons;
	
	protected MeshShape(MeshShape ms) : base(ms){
		copy2dArray(ms.mesh, ref mesh);
		triangulateType = ms.triangulateType;
	}
	protected MeshShape() : base(){
	}
	
	[DefaultValue(TriangulateType.Polygons)]
	[DisplayName("Mesh type")]
	public TriangulateType TesselateType{
		get{
			return triangulateType;
		}
		set{
			triangulateType = value;
			// The lists are rebuilt at once, but only after a grid exists.
			if(mesh != null)
				triangulate();
		}
	}
	
	public void triangulate(){
		clear();
		switch(triangulateType){
			case TriangulateType.Lines:
				triangulateLines();
				break;
			case TriangulateType.Polygons:
				triangulateTriangles();
				break;
		}
	}
		
	/// <summary>
	/// Links each grid point to its neighbour in the next row and in the next column, so a 3 by 3
	/// grid yields 9 vertices and 12 segments.
	/// </summary>
	private void triangulateLines(){
		int nI = mesh.GetLength(0);
		int nJ;
		for(int i=0;i<nI;i++){
			nJ = mesh[i].GetLength(0);
			for(int j=0;j<nJ;j++){
				Vertices.Add(mesh[i][j]);
				if(i < nI-1)
					Segments.Add(new Segment(mesh[i][j], mesh[i+1][j]));
				if(j < nJ-1)
					Segments.Add(new Segment(mesh[i][j], mesh[i][j+1]));
			}
		}
	}
	
	/// <summary>
	/// Splits each cell with corners (i,j) and (i+1,j+1) into two triangles along the
	/// (i+1,j)-(i,j+1) diagonal, so a 3 by 3 grid gives 4 cells and 8 triangles.
	/// </summary>
	private void triangulateTriangles(){
		int nI = mesh.GetLength(0);
		int nJ;
		for(int i=0;i<nI;i++){
			nJ = mesh[i].GetLength(0);
			for(int j=0;j<nJ;j++){
				Vertices.Add(mesh[i][j]);
				if(i < nI-1 && j < nJ-1){
					Triangles.Add(new Triangle(mesh[i  ][j  ], mesh[i+1][j  ], mesh[i  ][j+1]));
					Triangles.Add(new Triangle(mesh[i+1][j  ], mesh[i+1][j+1], mesh[i  ][j+1]));
				}
			}
		}
	}
	
	/// <summary>
	/// Each element is replaced by its clone() result; a null source leaves the target as it was.
	/// </summary>
	protected static void copy2dArray(Vertex[][] from, ref Vertex[][] to){		
		if(from != null){
			to = new Vertex[from.GetLength(0)][];
			for(int i = 0; i < from.GetLength(0); i++){
				to[i] = new Vertex[from[i].GetLength(0)];
				for(int j = 0; j < from[i].GetLength(0); j++)
					to[i][j] = from[i][j].clone();
			}
		}
	}
}

public abstract class ParametricShape : MeshShape{ 
	protected ParametricShape(ParametricShape ps) : base(ps){
	}
	protected ParametricShape() : base(){
	}
	/// <summary>
	/// Samples (xRes+1) by (yRes+1) points, including both parameter ends: xRes = 4 gives x = 0,
	/// 0.25, 0.5, 0.75, 1. Resolutions must be positive, because zero gives 0/0 and NaN parameters.
	/// </summary>
	protected Vertex[][] tesselate(ParametricShape ps, int xRes, int yRes){
		Vertex[][] mesh;
		Vertex v;
		float x, y;
		mesh = new Vertex[xRes + 1][];
		for(int i = 0; i <= xRes; i++){
			x = (float)i / xRes;
			mesh[i] = new Vertex[yRes + 1];
			for(int j = 0; j <= yRes; j++){
				y = (float)j / yRes;
				v = ps.getVertexAt(x, y);
				// The parameter pair becomes the texture coordinate, replacing any texel that
				// getVertexAt set.
				v.texel = new Pointf2d(x, y);
				mesh[i][j] = v;
			}
		}
		return mesh;
	}
	public abstract Vertex getVertexAt(float x, float y);
}

public class QuadShape : ParametricShape{
	protected QuadShape(QuadShape qs) : base(qs){
	}
	public QuadShape() : base(){
		properties["label"].Value = "Quad";
	}
	public QuadShape(Vertex[][] mesh) : this(){
		this.mesh = mesh;
		this.triangulate();
	}
	/// <summary>
	/// The unit square in the xy plane is scaled by side in x and y only, then shifted by -side/2
	/// in each.
	/// </summary>
	public QuadShape(float side, int xRes, int yRes) : this(){
		this.mesh = tesselate(this, xRes, yRes);
		this.triangulate();
		applyTransform(Matrixf4d.scaling(new Vectorf4d(side, side, 1)).
				translate(new Vectorf4d(-side / 2, -side / 2, 0)));
	}
	public override Vertex getVertexAt(float x, float y){
		return new Vertex(x,y,0);
	}

	public override Shape clone() {
		return new QuadShape(this);
	}
}

public class SphereShape : ParametricShape{
	public SphereShape(float radius, int xRes, int yRes) : base(){
		this.mesh = tesselate(this, xRes, yRes);
		this.triangulate();
		applyTransform(Matrixf4d.identity().scale(new Vectorf4d(radius, radius, radius)));
		properties["label"].Value = "Sphere";
	}
	protected SphereShape(SphereShape ss) : base(ss){
	}
	/// <summary>
	/// x sweeps the polar angle from 0 to π and y sweeps the azimuth from 0 to 2π. The height is
	/// -cos, so x = 0 is (0, -1, 0) and x = 1 is (0, 1, 0), giving a unit sphere.
	/// </summary>
	public override Vertex getVertexAt(float x, float y){
		float angle_x = Const.PI * x;
		float angle_y = Const.TWO_PI * y;
		return new Vertex(Mathf.Sin(angle_x) * Mathf.Cos(angle_y),
				-Mathf.Cos(angle_x),
				Mathf.Sin(angle_x) * Mathf.Sin(angle_y));
	}

	public override Shape clone() {
		return new SphereShape(this);
	}
}

public class CircleShape : ParametricShape{
	protected CircleShape(CircleShape cs) : base(cs){
	}
	public CircleShape(float radius, int xRes, int yRes) {
		this.mesh = tesselate(this, xRes, yRes);
		this.triangulate();
		applyTransform(Matrixf4d.scaling(new Vectorf4d(radius, radius, 1)));
		properties["label"].Value = "Circle";
	}
	/// <summary>
	/// x is the angle and y is the distance from the centre, so every grid point with y = 0 lands
	/// on the centre of a unit disk in the xy plane.
	/// </summary>
	public override Vertex getVertexAt(float x, float y){
		float angle = Const.TWO_PI * x;
		return new Vertex( y * Mathf.Sin(angle),
				y * Mathf.Cos(angle),
				0);
	}

	public override Shape clone() {
		return new CircleShape(this);
	}
}

/*shape with circular base with y going 0 to 1 and vertex on y axis*/
public class ConeShape : ParametricShape{
	public ConeShape(float radius, float height, int xRes, int yRes) : base(){
		this.mesh = tesselate(this, xRes, yRes);
		this.triangulate();
		applyTransform(Matrixf4d.scaling(new Vectorf4d(radius, height, radius)).
					translate(0, -height/2, 0));
		properties["label"].Value = "Cone";
	}
	protected ConeShape(ConeShape cs) : base(cs){ }
	/// <summary>
	/// Radius 1 - y shrinks from 1 at the base to 0 at y = 1.
	/// </summary>
	public override Vertex getVertexAt(float x, float y){
		float angle = Const.TWO_PI * x;
		return new Vertex( (-y + 1) * Mathf.Sin(angle),
				y,
				(-y + 1) * Mathf.Cos(angle));
	}

	public override Shape clone() {
		return new ConeShape(this);
	}
}

public class CylinderShape : ParametricShape{
	public CylinderShape(float radius, float height, int xRes, int yRes) : base(){
		this.mesh = tesselate(this, xRes, yRes);
		this.triangulate();
		applyTransform(Matrixf4d.scaling(new Vectorf4d(radius, height, radius)).
					translate(0, -height/2, 0));
		properties["label"].Value = "Cylinder";
	}
	protected CylinderShape(CylinderShape cs) : base(cs){ }
	/// <summary>
	/// A unit-radius tube around the y axis for y from 0 to 1, open at both ends; the rigid variant
	/// below adds caps.
	/// </summary>
	public override Vertex getVertexAt(float x, float y){
		float angle = Const.TWO_PI * x;
		return new Vertex( Mathf.Sin(angle),
				y,
				Mathf.Cos(angle));
	}

	public override Shape clone() {
		return new CylinderShape(this);
	}
}

public class SineQuadShape : ParametricShape{
	protected SineQuadShape(SineQuadShape qs) : base(qs){
	}
	public SineQuadShape(float side, float height, int xRes, int yRes) : base(){
		this.mesh = tesselate(this, xRes, yRes);
		this.triangulate();
		applyTransform(Matrixf4d.identity().scale(new Vectorf4d(side, height, side)).
				translate(new Vectorf4d(-side/2, 0, -side/2)));
		properties["label"].Value = "SineQuad";
	}
	/// <summary>
	/// Parameter y maps to world x and x maps to world z. The height sin(πx)·sin(πy) is 0 along all
	/// four edges and peaks at 1 for x = y = 0.5.
	/// </summary>
	public override Vertex getVertexAt(float x, float y){
		float angleX = Const.PI * x;
		float angleY = Const.PI * y;
		return new Vertex(
				y,
				Mathf.Sin(angleX) * Mathf.Sin(angleY),
				x
			);
	}

	public override Shape clone() {
		return new SineQuadShape(this);
	}
}

public sealed class RigidConeShape : CompositeShape{
	private RigidConeShape(RigidConeShape rc) : base(rc){
	}
	public RigidConeShape(float radius, float height, int xRes, int yRes) : base(){
		append(new ConeShape(radius, height, xRes, yRes));
		// The disk uses xRes in both directions, is turned a quarter turn about Right, and is
		// shifted by -height/2 in y, the same shift the cone gets.
		CircleShape s = new CircleShape(radius, xRes, xRes);
		append(s.applyTransform(Matrixf4d.identity().rotate(Const.HALF_PI, Vectorf4d.Right()).translate(0, -height/2, 0)));
		properties["label"].Value = "RigidCone";
	}

	public override Shape clone() {
		return new RigidConeShape(this);
	}
}

public sealed class RigidCylinderShape : CompositeShape{
	public RigidCylinderShape(float radius, float height, int xRes, int yRes) : base(){
		append(new CylinderShape(radius, height, xRes, yRes));
		CircleShape s = new CircleShape(radius, xRes, xRes);
		// The one disk is transformed twice, first into place and then a half turn about Right,
		// and the result of each stage is appended.
		append(s.applyTransform(
			Matrixf4d.rotation(Const.HALF_PI, Vectorf4d.Right()).
				translate(new Vectorf4d(0, -height/2, 0))
			));
		append(s.applyTransform(Matrixf4d.rotation(Const.PI, Vectorf4d.Right())));
		properties["label"].Value = "RigidCylinder";
	}
	private RigidCylinderShape(RigidCylinderShape rc) : base(rc){
	}

	public override Shape clone() {
		return new RigidCylinderShape(this);
	}
}

public sealed class CubeShape : CompositeShape{
	private CubeShape(CubeShape cs) : base(cs){
	}
	public CubeShape(float side, int xRes, int yRes) : base(){
		QuadShape q = new QuadShape(side, xRes, yRes);

		// A single quad is moved out by side/2 on z and then run through successive rotations,
		// with each result appended: three quarter turns about Up, then a quarter turn and a half
		// turn about Back.
		append(q.applyTransform(Matrixf4d.identity().translate(new Vectorf4d(0,0,side/2))));
		append(q.applyTransform(Matrixf4d.identity().rotate(Const.HALF_PI, Vectorf4d.Up())));
		
		append(q.applyTransform(Matrixf4d.identity().rotate(Const.HALF_PI, Vectorf4d.Up())));
		append(q.applyTransform(Matrixf4d.identity().rotate(Const.HALF_PI, Vectorf4d.Up())));
		
		append(q.applyTransform(Matrixf4d.identity().rotate(Const.HALF_PI, Vectorf4d.Back())));
		append(q.applyTransform(Matrixf4d.identity().rotate(Const.PI, Vectorf4d.Back())));

		properties["label"].Value = "Cube";
	}
	public override void update(){ }
	public override Shape clone() {
		return new CubeShape(this);
	}
}

public class FlowerShape : ParametricShape{
	protected FlowerShape(FlowerShape qs) : base(qs){
	}
	public FlowerShape(float radius, int xRes, int yRes) : base(){
		this.mesh = tesselate(this, xRes, yRes);
		this.triangulate();
		applyTransform(Matrixf4d.identity().scale(new Vectorf4d(radius, radius, radius)));
		properties["label"].Value = "Flower";
	}
	public override Vertex getVertexAt(float x, float y){
		float anglex = Const.TWO_PI * x;
		float angley = Const.TWO_PI * y;
		float r = R(anglex, angley);
		return new Vertex(r * Mathf.Cos(anglex) * Mathf.Cos(angley), 
			r * Mathf.Sin(anglex) * Mathf.Cos(angley), 
			r * Mathf.Sin(angley));
	}
	/// <summary>
	/// cos²β pinches the surface to zero at β = ±π/2, and the max term shapes the petals: α = 0
	/// gives max(0, 0.7) = 0.7, and α = π/8 gives max(1, 0.7) = 1.
	/// </summary>
	private float R(float alpha, float beta){
		return Mathf.Cos(beta) * Mathf.Cos(beta) * 
			Mathf.Max(
				System.Math.Abs(Mathf.Sin(4 * alpha)),
				0.9f - 0.2f * System.Math.Abs(Mathf.Cos(8 * alpha))
			);
	}

	public override Shape clone() {
		return new FlowerShape(this);
	}
}

public class TorusShape : ParametricShape{
	protected TorusShape(TorusShape qs) : base(qs){
	}
	public TorusShape(float radius, int xRes, int yRes) : base(){
		this.mesh = tesselate(this, xRes, yRes);
		this.triangulate();
		applyTransform(Matrixf4d.identity().scale(new Vectorf4d(radius / 3, radius / 3, radius / 3)));
		properties["label"].Value = "Torus";
	}
	/// <summary>
	/// A tube of radius 1 is swept around a ring of radius 2 in the xy plane, so scaling by
	/// radius/3 makes the outer extent (2 + 1)·radius/3 = radius.
	/// </summary>
	public override Vertex getVertexAt(float x, float y){
		float anglex = Const.TWO_PI * x;
		float angley = Const.TWO_PI * y;
		return new Vertex((2 + Mathf.Cos(angley)) * Mathf.Cos(anglex), 
			(2 + Mathf.Cos(angley)) * Mathf.Sin(anglex), 
			Mathf.Sin(angley));
	}

	public override Shape clone() {
		return new TorusShape(this);
	}
}

public class HelixShape : ParametricShape{
	private int twirls;
	public HelixShape(float radius, int twirls, int xRes, int yRes) : base(){
		// twirls must be stored before tesselate runs, because getVertexAt reads it at every grid
		// point.
		this.twirls = twirls;
		this.mesh = tesselate(this, xRes, yRes);
		this.triangulate();
		applyTransform(Matrixf4d.scaling(new Vectorf4d(radius / 3, radius / 3, radius / 3)).
										rotate(Const.HALF_PI, Vectorf4d.Left()));
		properties["label"].Value = "Helix";
	}
	protected HelixShape(HelixShape qs) : base(qs){
	}
	/// <summary>
	/// x carries the path twirls times around the z axis while it climbs 4·twirls, and y turns the
	/// tube angle through 2·twirls full circles. For example, twirls = 2 rises 8 units before
	/// scaling.
	/// </summary>
	public override Vertex getVertexAt(float x, float y){
		float anglex = 2 * twirls * Const.PI * x;
		float angley = 2 * twirls * 2 * Const.PI * y;
		return new Vertex((2 + Mathf.Cos(angley)) * Mathf.Cos(anglex), 
			(2 + Mathf.Cos(angley)) * Mathf.Sin(anglex), 
			x*4*twirls + Mathf.Sin(angley));
	}

	public override Shape clone() {
		return new HelixShape(this);
	}
}

public class TorusKnotShape : ParametricShape{
	/// <summary>
	/// These values are overwritten by each getVertexAt call. r1 sets the tube radius and r2 the
	/// base ring radius; their initializers run before the constructor body calls tesselate.
	/// </summary>
	private float dx, dy, dz;
	private float r1 = 0.25f, r2 = 1.0f;
	public TorusKnotShape(int xRes, int yRes) : base(){
		this.mesh = tesselate(this, xRes, yRes);
		this.triangulate();
		this.applyTransform(Matrixf4d.scaling(new Vectorf4d(100, 100, 100)));
		properties["label"].Value = "TorusKnot";
	}
	protected TorusKnotShape(TorusKnotShape ks) : base(ks){
	}
	
	/// <summary>
	/// s = 12πx makes s/3 cover two turns around z and s/2 three cycles of ring radius and height,
	/// which traces the centre curve. t then adds a circle of radius r1 around that curve.
	/// </summary>
	public override Vertex getVertexAt(float x, float y){
		float s = x*12*Const.PI;
		float t = y*2*Const.PI;
		
		dx = 1.5f*(r2 + r1*Mathf.Cos(s/2))*Mathf.Cos(s/3);
		dy = 1.5f*(r2 + r1*Mathf.Cos(s/2))*Mathf.Sin(s/3);
		dz = 1.5f*r1*Mathf.Sin(s/2);

		dx = dx + r1*Mathf.Cos(s/3)*Mathf.Cos(t-Const.PI);
		dy = dy + r1*Mathf.Sin(s/3)*Mathf.Cos(t-Const.PI);
		dz = dz + r1*Mathf.Sin(t-Const.PI);
		return new Vertex(dx, dy, dz);
	}
	public override string ToString(){
		return "TorusKnot";
	}

	public override Shape clone() {
		return new TorusKnotShape(this);
	}
}
}
