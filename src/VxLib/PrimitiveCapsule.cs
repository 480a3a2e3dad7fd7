namespace Vectrix3D.VxLib
{
	/// <summary>
	/// <para>Implements a parametric capsule.</para>
	/// <seealso cref="Primitive"/>
	/// </summary>
	class Capsule : Primitive
	{
		protected Capsule(Capsule capsule) : base(capsule) { }
		public Capsule(int xRes, int yRes, float radius) : base(xRes, yRes) { transform(radius); }
		public Capsule(int xRes, int yRes, float radius, Primitive.SeamType seamType) : base(xRes, yRes, seamType) 
		{
			transform(radius);
		}

		private void transform(float radius)
		{
			applyTransform(Matrixf4d.scaling(radius, radius, radius).rotate(Const.HALF_PI, Vectorf4d.Left()));
		}
		public override Primitive.Primitives PrimitiveType
		{
			get { return Primitive.Primitives.Capsule; }
		}
		/// <summary>
		/// u goes once around the axis. v runs from latitude -π/2 to π/2, so the rows v = 0 and v =
		/// 1 are the poles at z = -1 and z = 1.
		/// </summary>
		protected override Vertex paramFunc(float u, float v)
		{
			float phi =  Const.TWO_PI * u;
			float theta = Const.PI * v - Const.HALF_PI;
			return new Vertex(Mathf.Cos(phi) * Mathf.Cos(theta), Mathf.Sin(phi) * Mathf.Cos(theta), Mathf.Sin(theta));
		}

		/// <summary>
		/// Creates a triangular mesh from the primitive.
		/// </summary>
		public override void triangulate(ref VertexMesh mesh, ref ListC<Vertex> vlist, ref ListC<Triangle> tlist)
		{
			switch(Seam)
			{
				case SeamType.Open:
				{
					// an odd resolution uses one extra vertex at each pole along the seam
					int start = 1;
					// Each pole vertex at column i fans two triangles, over columns i-1 to i+1.
					// With an even xRes, starting at 1 covers columns 0 to xRes; xRes = 4 gives
					// pole vertices at 1 and 3, which is 4 triangles per pole. With an odd xRes,
					// columns 0 and 1 get one triangle here and the loop starts at 2; xRes = 5
					// gives 1 + 4 = 5 triangles.
					if (!Utils.isEven(mesh.xRes))
					{
						// draw the vertices along the seam
						Vertex v = mesh[0, mesh.yRes];
						vlist.Add(v);
						// draw the triangles along the seam between both poles
						tlist.Add(new Triangle(v, mesh[0, mesh.yRes - 1], mesh[1, mesh.yRes - 1]));
						v = mesh[0, 0];
						vlist.Add(v);
						tlist.Add(new Triangle(v, mesh[1, 1], mesh[0, 1]));
						start = 2;
					}
					// draw the pole vertices and their triangles, one pole vertex per two columns
					for (int i = start; i <= mesh.xRes; i += 2)
					{
						Vertex v = mesh[i, mesh.yRes];
						vlist.Add(v);
						tlist.Add(new Triangle(v, mesh[i - 1, mesh.yRes - 1], mesh[i, mesh.yRes - 1]));
						tlist.Add(new Triangle(v, mesh[i, mesh.yRes - 1], mesh[(i + 1) % (mesh.xRes + 1), mesh.yRes - 1]));
						v = mesh[i, 0];
						vlist.Add(v);
						tlist.Add(new Triangle(v, mesh[i, 1], mesh[i - 1, 1]));
						tlist.Add(new Triangle(v, mesh[(i + 1) % (mesh.xRes + 1), 1], mesh[i, 1]));
					}
					// draw the triangles from x=0 to x<=xRes while y ranges from 1 to <yRes
					for (int i = 0; i <= mesh.xRes; i++)
					{
						// Rows 0 and yRes belong to the pole fans, so only the interior rows are
						// added here.
						for (int j = 1; j < mesh.yRes; j++)
						{
							vlist.Add(mesh[i, j]);
							if (i < mesh.xRes && j < mesh.yRes - 1)
							{
								Triangle t1 = new Triangle(mesh[i, j], mesh[i + 1, j], mesh[i, j + 1]);
								Triangle t2 = new Triangle(mesh[i + 1, j], mesh[i + 1, j + 1], mesh[i, j + 1]);
								tlist.Add(t1);
								tlist.Add(t2);
							}
						}
					}
					break;
				}
				case SeamType.Closed:
				{
					// one vertex at each pole
					Vertex v1 = mesh[0, mesh.yRes];
					Vertex v2 = mesh[0, 0];
					vlist.Add(v1);
					vlist.Add(v2);
					// do the triangles at the poles
					for (int i = 0; i < mesh.xRes; i++)
					{
						tlist.Add(new Triangle(v1, mesh[i, mesh.yRes - 1], mesh[(i + 1) % mesh.xRes, mesh.yRes - 1]));
						tlist.Add(new Triangle(v2, mesh[(i + 1) % mesh.xRes, 1], mesh[i, 1]));
					}		
					// draw the triangles from x=0 to x<xRes while y ranges from 1 to <yRes
					for (int i = 0; i <= mesh.xRes; i++)
					{
						for (int j = 1; j < mesh.yRes; j++)
						{
							vlist.Add(mesh[i, j]);
							if (i < mesh.xRes && j < mesh.yRes - 1)
							{
								Triangle t1 = new Triangle(mesh[i, j], mesh[(i + 1) % mesh.xRes, j], mesh[i, j + 1]);
								Triangle t2 = new Triangle(mesh[(i + 1) % mesh.xRes, j], mesh[(i + 1) % mesh.xRes, j + 1], mesh[i, j + 1]);
								tlist.Add(t1);
								tlist.Add(t2);
							}
						}
					}
					break;
				}
			}
		}
		public override Shape clone()
		{
			return new Capsule(this);
		}
	}
}
