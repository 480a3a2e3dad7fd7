/*
 * A flat grid: paramFunc maps (u, v) straight to (u, v, 0), and each grid cell becomes two
 * triangles. The constructor scales the grid by side in x and y.
 */
namespace Vectrix3D.VxLib
{
	/// <summary>
	/// <para>Implements a parametric quad over {0..1}.</para>
	/// <seealso cref="Primitive"/>
	/// </summary>
	class Quad : Primitive
	{
		protected Quad(Quad quad) : base(quad) { }
		public Quad(int xRes, int yRes, float side) : base(xRes, yRes)
		{
			// z keeps scale 1 because every grid point has z = 0.
			applyTransform(Matrixf4d.scaling(side, side, 1f).translate(-side / 2f, -side / 2f, 0f));
		}
		public override Primitive.Primitives PrimitiveType
		{
			get { return Primitive.Primitives.Quad; }
		}
		protected override Vertex paramFunc(float u, float v)
		{
			return new Vertex(u, v, 0.0f);
		}
		public override void triangulate(ref VertexMesh mesh, ref ListC<Vertex> vlist, ref ListC<Triangle> tlist)
		{
			for(int i = 0; i <= mesh.xRes; i++)
			{								
				for(int j = 0; j <= mesh.yRes; j++)
				{
					vlist.Add(mesh[i,j]);
					// Only cells with a neighbour at i + 1 and j + 1 get triangles, so the last
					// row and column add vertices only. xRes = yRes = 2 gives 9 vertices and 8
					// triangles.
					if(i < mesh.xRes && j < mesh.yRes)
					{
						Triangle t1 = new Triangle(mesh[i, j], mesh[i + 1, j], mesh[i, j + 1]);
						Triangle t2 = new Triangle(mesh[i + 1, j], mesh[i + 1, j + 1], mesh[i, j + 1]);
						tlist.Add(t1);
						tlist.Add(t2);
					}
				}
			}	
		}
		public override Shape clone()
		{
			return new Quad(this);
		}
	}
}
