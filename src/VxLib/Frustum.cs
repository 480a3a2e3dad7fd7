/*
 * Builds six clip planes from a viewport size, a focal distance and near/far depths, then clips
 * triangles or segments through all of them in turn. Each plane's output becomes the next plane's
 * input, and the shared vertex list is updated along the way, so the result is what lies inside
 * every plane.
 */
using System.Collections.Generic;

namespace Vectrix3D.VxLib{
public class Frustum{
	private Viewspace bounds;
	private float focal;
	private List<Plane> planes = new List<Plane>();
	public Frustum(Viewspace bounds, float focal){
		this.bounds = bounds;
		this.focal = focal;
		rebuild();
	}
	public Viewspace Bounds{
		get{
			return bounds;
		}
	}
	public float Focal{
		get{
			return focal;
		}
		set{
			focal = value;
		}
	}
	/// <summary>
	/// Planes are only computed here, so changing Focal or the Viewspace values has no effect until
	/// rebuild is called again.
	/// </summary>
	public void rebuild(){
		float f = bounds.Width/2;
		float s = Bounds.Height/2;
		
		planes.Clear();
		// Each side plane contains both the point at half-width or half-height on z = Focal and
		// the direction to that point from the origin, so the plane passes through the origin.
		// Negating the span vector for the opposite plane flips its normal, mirroring which side
		// is kept.
		planes.Add(new Plane(new Pointf4d(f, 0, Focal), new Vectorf4d(f, 0, Focal), Vectorf4d.Up()));
		planes.Add(new Plane(new Pointf4d(-f, 0, Focal), -new Vectorf4d(-f, 0, Focal), Vectorf4d.Up()));
		planes.Add(new Plane(new Pointf4d(0, -s, Focal), new Vectorf4d(0, -s, Focal), Vectorf4d.Right()));
		planes.Add(new Plane(new Pointf4d(0, s, Focal), -new Vectorf4d(0, s, Focal), Vectorf4d.Right()));
		
		planes.Add(new Plane(Vectorf4d.Back(), new Pointf4d(0,0,bounds.ZFar)));
		planes.Add(new Plane(Vectorf4d.Forward(), new Pointf4d(0,0,bounds.ZNear)));
	}
	public ListC<Triangle> clipTriangles(ref ListC<Triangle> triangles, ref ListC<Vertex> vertices){
		ListC<Triangle> result = triangles;
		foreach(Plane plane in planes){
			result = plane.clipTriangles(ref result, ref vertices);
		}
		return result;
	}
	public ListC<Segment> clipSegments(ref ListC<Segment> segments, ref ListC<Vertex> vertices){
		ListC<Segment> result = segments;
		foreach(Plane plane in planes){
			result = plane.clipSegments(ref result, ref vertices);
		}
		return result;
	}
}

public class Viewspace{
	private float scrWidth;
	private float scrHeight;
	private float zNear;
	private float zFar;
	public Viewspace(float scrWidth, float scrHeight, float zNear, float zFar){
		this.scrWidth = scrWidth;
		this.scrHeight = scrHeight;
		this.zNear = zNear;
		this.zFar = zFar;
	}
	public float Width{
		get{
			return scrWidth;
		}
		set{
			scrWidth = value;
		}
	}
	public float Height{
		get{
			return scrHeight;
		}
		set{
			scrHeight = value;
		}
	}
	public float ZNear{
		get{
			return zNear;
		}
		set{
			zNear = value;
		}
	}
	public float ZFar{
		get{
			return zFar;
		}
		set{
			zFar = value;
		}
	}
}

}
