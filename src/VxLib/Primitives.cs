namespace Vectrix3D.VxLib
{
	/// <summary>
	/// <para>Implements commonly used primitives that can be parameterized over two variables x and y.</para>
	/// <seealso cref="VertexMesh"/>
	/// </summary>
	public abstract class Primitive : Shape
	{
		/// <summary>
		/// <para>The generic parametric function type for primitives.</para>
		/// </summary>
		/// <param name="x">Given input variable range is {0..1}.</param>
		/// <param name="y">Given input variable range is {0..1}.</param>
		public delegate Vertex ParamFuncDlg(float x, float y);
		/// <summary>
		/// <para>The generic normal function type for primitives.</para>
		/// </summary>
		/// <param name="x">Given input variable range is {0..1}.</param>
		/// <param name="y">Given input variable range is {0..1}.</param>
		public delegate Vectorf4d NormalFuncDlg(float x, float y);
		/// <summary>
		/// <para>Defines the basic types of primitives.</para>
		/// </summary>
		public enum Primitives
		{
			Quad,
			Web,
			Capsule,
			Tube,
			Composite,
			None
		}
		/// <summary>
		/// <para>Defines the seam type for mesh-based primitives.</para>
		/// </summary>
		public enum SeamType
		{
			/// <summary>
			/// <para>Uses two additional triangles at the seam indicated by the connection between u=1 and u=0. This
			/// is suitable for textured objects.</para></summary>
			Open,
			/// <summary>
			/// <para>The mesh does not use two additional triangles at the seam indicated by the connection between u=1 and u=0.
			/// This is suitable for colored objects that are not textured.</para>
			/// </summary>
			Closed
		}
		private VertexMesh mesh;
		public abstract Primitives PrimitiveType
		{
			get;
		}
		protected Primitive(Primitive primitive) : base(primitive)
		{
			// Clones the mesh so a copied primitive does not share it with its source.
			mesh = primitive.mesh.clone();
			this.seamType = primitive.seamType;
		}
		/// <summary>
		/// <para>Creates a new <see cref="Primitive"/> of a given resolution.</para> 
		/// </summary>
		/// <param name="xRes">Must be >= 1.</param>
		/// <param name="yRes">Must be >= 1.</param>
		protected Primitive(int xRes, int yRes)
		{
			// The seam type keeps its field value, Open, when none is given.
			build(xRes, yRes);
		}
		/// <summary>
		/// <para>Creates a new <see cref="Primitive"/> of a given resolution and seam type.</para> 
		/// </summary>
		/// <param name="xRes">Must be >= 1.</param>
		/// <param name="yRes">Must be >= 1.</param>
		protected Primitive(int xRes, int yRes, SeamType seamType)
		{
			// Set before building, because triangulation may read the seam type.
			this.seamType = seamType;
			build(xRes, yRes);
		}
		/// <summary>
		/// Called from constructors, so the paramFunc and triangulate overrides run before the
		/// subclass constructor body. They must not rely on state that body sets. Calling it again
		/// replaces the mesh and refills the vertex and triangle lists.
		/// </summary>
		protected void build(int xRes, int yRes)
		{
			mesh = new VertexMesh(xRes, yRes, paramFunc);
			// Passed by ref, so the override may assign new lists or a new mesh instead of filling
			// the existing ones.
			triangulate(ref mesh, ref vertices, ref triangles);
		}
		/// <summary>
		/// <para>Returns a reference to (not a copy of) the <see cref="VertexMesh"/>.</para>
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public VertexMesh Mesh
		{
			get { return mesh; }
		}
		private SeamType seamType = SeamType.Open;
		[System.ComponentModel.DefaultValue(SeamType.Closed)]
		[System.ComponentModel.DisplayName("Seam type")]
		[System.ComponentModel.ReadOnly(true)]
		[System.ComponentModel.Description("'Open' suitable for textured objects, 'Closed' suitable for colored objects.")]
		public SeamType Seam
		{
			get { return seamType; }
			set	{ seamType = value; }
		}
		/// <summary>
		/// <para>Return a triangulated <see cref="VertexMesh"/> for this <see cref="Primitive"/>.</para>
		/// </summary>
		/// <param name="mesh">The <see cref="VertexMesh"/> to be triangulated.</param>
		/// <param name="vlist">Places the resulting vertices for the mesh in this <see cref="Vertex"/> list.></param>
		/// <param name="tlist">Places the resulting triangles for the mesh in this <see cref="Triangle"/> list.></param>
		public abstract void triangulate(ref VertexMesh mesh, ref ListC<Vertex> vlist, ref ListC<Triangle> tlist);
		/// <summary>
		/// <para>Outputs the generic paramter function for this <see cref="Primitive"/>.</para>
		/// </summary>
		/// <param name="u">Expected {0..1}.</param>
		/// <param name="v">Expected {0..1}.</param>			
		protected abstract Vertex paramFunc(float u, float v);
	}
}
