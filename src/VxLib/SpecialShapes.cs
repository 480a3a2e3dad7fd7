/*
 * Defines three helper shapes built on the composite and mimic shape types. AxesShape puts
 * together a fixed wireframe of red, green and blue axis segments, with an optional grid and cone
 * arrows. OBBShape follows a target shape's global transform and rebuilds a corner-only wireframe
 * of its padded bounding box whenever the target reports needUpdate. AlignShape rewrites three
 * segments on every update, linking the origin to the target's global offset.
 */
using System;
using System.Drawing;

namespace Vectrix3D.VxLib
{
	/// <summary>
	/// Draws a 3d axis with manually input values for each axis.
	/// </summary>
	public sealed class AxesShape : CompositeShape
	{
		public AxesShape(Vectorf4d axis, bool signed, bool showGrid, uint gridCol, bool showArrows)
		{
			// -1 makes each axis run from -axis to +axis, while 0 starts each axis at the origin.
			int sign = signed ? -1 : 0;

			properties["label"].Value = "Axes";

			properties["shading"].Value = PxRenderer.ShadingType.Wireframe;

			fontColor = Color.DarkGray;


			///////////////////////////////////////
			if (showGrid)
			{
				float range = Mathf.Max(axis.x, axis.z);
				// The grid spans twice the larger of axis.x and axis.z. For range 100 the size is
				// 200 and the second argument is 10, and any range below 10 gives 0.
				SimpleGridShape g = new SimpleGridShape(2 * range, (int)(2 * range) / 20);
				g.properties["material"].Value = new Material(gridCol);
				// shift it towards origin
				g.applyTransform(Matrixf4d.translation(range * (Vectorf4d.Down() + Vectorf4d.Left()))
										  .rotate(Const.HALF_PI, Vectorf4d.Left()));
				addItem(g);
			}

			///////////////////////////////////////
			CompositeShape yaxis = new CompositeShape();
			yaxis.properties["label"].Value = "Y-axis";
			yaxis.properties["material"].Value = new Material(Color.Green);
			yaxis.append(new SegmentShape(new Vertex(0, sign * axis.y, 0),
												 new Vertex(0, axis.y, 0)));

			CompositeShape xaxis = new CompositeShape();
			xaxis.properties["label"].Value = "X-axis";
			xaxis.properties["material"].Value = new Material(Color.Red);
			xaxis.append(new SegmentShape(new Vertex(sign * axis.x, 0, 0),
												 new Vertex(axis.x, 0, 0)));

			CompositeShape zaxis = new CompositeShape();
			zaxis.properties["label"].Value = "Z-axis";
			zaxis.properties["material"].Value = new Material(Color.Blue);
			zaxis.append(new SegmentShape(new Vertex(0, 0, sign * axis.z),
												 new Vertex(0, 0, axis.z)));

			///////////////////////////////////////
			if (showArrows)
			{
				RigidConeShape arrow = new RigidConeShape(10, 20, 5, 2);

				// Only the y arrow is translated, to the positive end at axis.y; the x and z
				// arrows are only rotated.
				yaxis.append(arrow.applyTransform(Matrixf4d.identity().translate(new Vectorf4d(0, axis.y, 0))));
				xaxis.append(arrow.applyTransform(Matrixf4d.identity().rotate(Const.HALF_PI, Vectorf4d.Forward())));
				zaxis.append(arrow.applyTransform(Matrixf4d.identity().rotate(Const.HALF_PI, Vectorf4d.Down())));
			}

			addItem(yaxis);
			addItem(xaxis);
			addItem(zaxis);
		}


		/// <summary>
		/// "Nonlive" copy constructor - used during cloning
		/// </summary>
		private AxesShape(AxesShape ax)
			: base(ax)
		{ }
	}

	/// <summary>
	/// OBB: Object-oriented Bounding Box
	/// </summary>
	public sealed class OBBShape : MimicShape
	{
		/// <summary>
		/// Fraction of each box edge drawn in from each end; 0.2 draws 20% at both corners and
		/// leaves the middle 60% empty.
		/// </summary>
		private float lineReduceFactor = 0.2f;

		public OBBShape(Shape targetShape)
		{
			properties["label"].Value = "OBB";
			properties["material"].Value = new Material(Color.LightYellow);
			properties["shading"].Value = PxRenderer.ShadingType.Wireframe;

			TargetShape = targetShape;
			needUpdate = true;
		}


		/// <summary>
		/// A new target rebuilds the box at once instead of waiting for update.
		/// </summary>
		protected override void newTargetAction()
		{
			encapsulate();
		}


		/// <summary>
		/// The transform is copied on every call so the box follows the target's movement, but the
		/// geometry is rebuilt only when the target flags needUpdate.
		/// </summary>
		public override void update()
		{
			transform = TargetShape.GlobalTransform;

			if(TargetShape.needUpdate)
				encapsulate();
		}


		private void encapsulate()
		{
			clear();

			// A target with no core vertices leaves this shape empty after clear.
			if (TargetShape.CoreVertices.Count > 0)
			{
				Pointf4d p2 = TargetShape.getConvexMax();
				Pointf4d p1 = TargetShape.getConvexMin();

				// Each side is padded by 1/20 of the extent, so x from 0 to 10 becomes -0.5 to
				// 10.5.
				Pointf4d delta = new Pointf4d(p2.x - p1.x, p2.y - p1.y, p2.z - p1.z) / 20;
				p2 +=  delta;
				p1 += -delta;

				// top = y, left = x, near = z
				appendPartialLine(new Pointf4d(p2.x, p2.y, p2.z), new Pointf4d(p2.x, p1.y, p2.z));
				appendPartialLine(new Pointf4d(p2.x, p1.y, p2.z), new Pointf4d(p1.x, p1.y, p2.z));
				appendPartialLine(new Pointf4d(p1.x, p1.y, p2.z), new Pointf4d(p1.x, p2.y, p2.z));
				appendPartialLine(new Pointf4d(p1.x, p2.y, p2.z), new Pointf4d(p2.x, p2.y, p2.z));
				// These four lines are the same edges on the p1.z face; the last four lines join
				// the two faces along z.
				appendPartialLine(new Pointf4d(p2.x, p2.y, p1.z), new Pointf4d(p2.x, p1.y, p1.z));
				appendPartialLine(new Pointf4d(p2.x, p1.y, p1.z), new Pointf4d(p1.x, p1.y, p1.z));
				appendPartialLine(new Pointf4d(p1.x, p1.y, p1.z), new Pointf4d(p1.x, p2.y, p1.z));
				appendPartialLine(new Pointf4d(p1.x, p2.y, p1.z), new Pointf4d(p2.x, p2.y, p1.z));
				appendPartialLine(new Pointf4d(p2.x, p2.y, p2.z), new Pointf4d(p2.x, p2.y, p1.z));
				appendPartialLine(new Pointf4d(p1.x, p2.y, p1.z), new Pointf4d(p1.x, p2.y, p2.z));
				appendPartialLine(new Pointf4d(p2.x, p1.y, p2.z), new Pointf4d(p2.x, p1.y, p1.z));
				appendPartialLine(new Pointf4d(p1.x, p1.y, p1.z), new Pointf4d(p1.x, p1.y, p2.z));
			}
		}


		/// <summary>
		/// Draws two segments from the ends inward. With p1=(0,0,0) and p2=(10,0,0) they cover x
		/// 0..2 and 8..10.
		/// </summary>
		private void appendPartialLine(Pointf4d p1, Pointf4d p2)
		{
			append(new SegmentShape(new Vertex(p1), new Vertex(lineReduceFactor * (p2 + -p1) + p1)));
			append(new SegmentShape(new Vertex(p2), new Vertex(lineReduceFactor * (p1 + -p2) + p2)));
		}
	}

	/// <summary>
	/// Draws a MIMIC of some Shape's OBB coordinates along the three axes X, Y and Z
	/// </summary>
	public class AlignShape : MimicShape
	{
		/// <summary>
		/// The coordinates of these three segments are overwritten by encapsulate; the child
		/// SegmentShapes are built from them in the constructor.
		/// </summary>
		private Segment xz = new Segment(new Vertex(), new Vertex());
		private Segment y = new Segment(new Vertex(), new Vertex());
		private Segment hyp = new Segment(new Vertex(), new Vertex());
		private Pointf4d offset;

		public AlignShape(Shape targetShape)
		{
			properties["shading"].Value = PxRenderer.ShadingType.Wireframe;
			properties["label"].Value = "Aligner";

			SegmentShape xzl = new SegmentShape(xz);
			xzl.properties["material"].Value = new Material(Color.DimGray);

			SegmentShape yl = new SegmentShape(y);
			yl.properties["material"].Value = new Material(Color.MediumSeaGreen);

			SegmentShape hypl = new SegmentShape(hyp);
			hypl.properties["material"].Value = new Material(Color.RoyalBlue);

			addItem(xzl);
			addItem(yl);
			addItem(hypl);
 
			TargetShape = targetShape;
			needUpdate = true;
		}

		/// <summary>
		/// Recomputes on every call, whatever the target's needUpdate says.
		/// </summary>
		public override void update()
		{
			encapsulate();
		}

		private void encapsulate()
		{
			// Uses only the translation part of the target's global transform.
			offset = TargetShape.GlobalTransform.getOffset();

			// For offset (3,4,5): xz runs from (3,0,5) to the origin, y drops from (3,4,5) to
			// (3,0,5), and hyp goes straight from the origin to (3,4,5).
			xz.v2.x = hyp.v1.x = 0;
			hyp.v2.x = y.v1.x = y.v2.x = xz.v1.x = offset.x;
			y.v2.y = xz.v1.y = xz.v2.y = hyp.v1.y = 0;
			hyp.v2.y = y.v1.y = offset.y;
			xz.v2.z = hyp.v1.z = 0;
			hyp.v2.z = y.v1.z = y.v2.z = xz.v1.z = offset.z;
		}
	}
}
