/*
 * Clips triangle and segment lists against one plane, keeping the side where the signed distance
 * is positive. Each primitive's vertices are measured against the plane, and the primitive is then
 * kept, dropped or cut. Crossing points are added to the caller's shared vertex list and outside
 * vertices are removed from it, so the returned primitives and that list change together.
 */
using System;
using System.Collections.Generic;

namespace Vectrix3D.VxLib{
public class Plane{
	private float d;
	private Vectorf4d normal;
	public string id;
	
	public Plane(Vectorf4d n, float d){
		this.normal = n;
		this.d = d;
	}

	public Plane(Vectorf4d n, Pointf4d p) : this(n, Vectorf4d.dot(n, p - Pointf4d.Origo())){
	}
	/// <summary>
	/// The normal is cross(v2, v1), so swapping the two span vectors flips which side is kept.
	/// </summary>
	public Plane(Pointf4d p, Vectorf4d v1, Vectorf4d v2) : this(Vectorf4d.cross(v2, v1), p){
	}
	public Plane(Pointf4d p1, Pointf4d p2, Pointf4d p3) : this(p1, p2 - p1, p3 - p1){
	}

	private float signedDist(Pointf4d p){
		return(Vectorf4d.dot(p - Pointf4d.Origo(), normal) - d); 
	}

	public ListC<Triangle> clipTriangles(ref ListC<Triangle> src, ref ListC<Vertex> vertices){
		ListC<Vertex> vertexList = new ListC<Vertex>(4);
		ListC<Triangle> newTriangles = new ListC<Triangle>(src.Count);
		Vertex[] vs;
		Vertex v3, v1, v2;
		float d1, d2;
		int j;
		foreach(Triangle t in src){
			vertexList.Clear();
			vs = new Vertex[3]{t.v1, t.v2, t.v3};
			for(int i=0;i<3;i++){
				j = (i+1)%3;
				v1 = vs[i];
				v2 = vs[j];
				d1 = signedDist(v1);
				d2 = signedDist(v2);
				if(d1 > 0 && d2 > 0){
					vertexList.Add(v1);
				}else if(d1 < 0 && d2 < 0){
					vertices.Remove(v1);
					vertices.Remove(v2);
				}else if(d1 == 0 && d2 == 0){
					// An edge lying on the plane keeps its start vertex only if the third vertex
					// is also on the plane, so a triangle lying in the plane survives whole.
					if(signedDist(vs[(i+2)%3]) == 0) vertexList.Add(v1);
				}else if(d1 > 0 && d2 <= 0){
					vertexList.Add(v1);
					// The factor -d2/(d1-d2) is how far from v2 toward v1 the distance reaches
					// zero: d1 = 3 and d2 = -1 give 0.25.
					v3 = v2.cloneAdjustTo(v1, -d2/(d1 - d2));
					vertexList.Add(v3);
					vertices.Add(v3);
					vertices.Remove(v2);
				}else if(d1 <= 0 && d2 > 0){
					v3 = v1.cloneAdjustTo(v2, d1 / (d1 - d2));
					vertexList.Add(v3);
					vertices.Add(v3);
					vertices.Remove(v1);
				}
			}
			// Three kept points form one triangle, and four are fanned from the first point into
			// two. No kept points drops the triangle.
			switch(vertexList.Count){
				case 1:
				case 2:
					throw new Exception("Impossible clip result");
				case 3:
					newTriangles.Add(new Triangle(vertexList[0], vertexList[1], vertexList[2]));
					break;
				case 4:
					newTriangles.Add(new Triangle(vertexList[0], vertexList[1], vertexList[2]));
					newTriangles.Add(new Triangle(vertexList[0], vertexList[2], vertexList[3]));
					break;
				default:
					break;
			}
		}
		return newTriangles;
	}

	public ListC<Segment> clipSegments(ref ListC<Segment> src, ref ListC<Vertex> vertices){
		ListC<Segment> newSegments = new ListC<Segment>(src.Count);
		Vertex v1, v2, v;
		float d1, d2;
		foreach(Segment s in src){
			v1 = s.v1;
			v2 = s.v2;
			d1 = signedDist(v1);
			d2 = signedDist(v2);
			if(d1 >= 0 && d2 >= 0){
				newSegments.Add(s);
			}else if(d1 < 0 && d2 < 0){
				vertices.Remove(v1);
				vertices.Remove(v2);
			}else if(d1 > 0 && d2 <= 0){
				v = v2.cloneAdjustTo(v1, -d2 / (d1 - d2));
				newSegments.Add(new Segment(v1, v));
				vertices.Add(v);
				vertices.Remove(v2);
			}else if(d1 <= 0 && d2 > 0){
				v = v1.cloneAdjustTo(v2, d1 / (d1 - d2));
				newSegments.Add(new Segment(v, v2));
				vertices.Add(v);
				vertices.Remove(v1);
			}
		}
		return newSegments;
	}
}
}
