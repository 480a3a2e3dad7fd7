/*
 * Moves a shape's vertices toward another shape's vertices in equal steps, pairing the two lists
 * by index.
 */
using System;

namespace Vectrix3D.VxLib{
public class VxMorph : CompositeShape{
	public int stepCount;
	private int steps;
	private bool ismorphing = false;
	private System.Collections.ArrayList dirs = new System.Collections.ArrayList();
	public VxMorph(Shape thisShape, Shape targetShape, int steps) {
		this.append(thisShape);
		setTarget(targetShape, steps);
	}
	/// <summary>
	/// A target with a different vertex count is ignored, leaving any earlier target and progress
	/// untouched.
	/// </summary>
	public void setTarget(Shape targetShape, int steps){
		if(targetShape.Vertices.Count == this.Vertices.Count){
			calcDirs(targetShape);
			this.steps = steps;
			this.stepCount = 0;
			ismorphing = true;
		}
	}
	public bool isMorphing{
		get{ return ismorphing; }
	}
	/// <summary>
	/// Each call moves every vertex by dirs[i]/steps. With steps = 10, ten calls cover the full
	/// offset and the eleventh ends morphing; steps = 0 ends it on the first call.
	/// </summary>
	public void morph(){
		if(ismorphing){
			if(stepCount < steps){
				int i;
				foreach(Vertex v in this.Vertices){
					i = Vertices.IndexOf(v);
					v.applyTransform(Matrixf4d.identity().translate(1/(float)steps * (Vectorf4d)dirs[i]));
				}
				stepCount++;
			}
			else
				ismorphing = false;
		}
	}
	private void calcDirs(Shape target){
		dirs.Clear();
		Pointf4d origin;
		int i;
		foreach(Vertex v in target.Vertices){
			i = target.Vertices.IndexOf(v);
			origin = this.Vertices[i];
			dirs.Add(v - origin);
		}
	}
}
}
