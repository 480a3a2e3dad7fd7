namespace Vectrix3D.VxLib
{
    /// <summary>
    /// A 2 dimensional vertix mesh, that can be made into an <see cref="IndexedFace"/>.
    /// </summary>
    public class VertexMesh : ITypedCloneable<VertexMesh>
    {
        /// <summary>The 2 dimensional array of Vertices that this VertexMesh holds.</summary>
        private Vertex[,] mesh;

        /// <summary>Resolution in x.</summary>
        public readonly int xRes;

        /// <summary>Resolution in y.</summary>
        public readonly int yRes;

        /// <summary>Reciprocal of the x resolution. Precalculated for speed.</summary>
        public readonly float xResReciprocal;

        /// <summary>Reciprocal of the y resolution. Precalculated for speed.</summary>
        public readonly float yResReciprocal;

        /// <summary>Copy Constructor.</summary>
        protected VertexMesh(VertexMesh vertexMesh)
        {
            
            // Each copied cell is cloned, so every cell must be filled; a null cell throws
            // NullReferenceException here.
            mesh = new Vertex[vertexMesh.xRes + 1, vertexMesh.yRes + 1];

            for (int x = 0; x <= vertexMesh.xRes; x++)
                for (int y = 0; y <= vertexMesh.yRes; y++)
                    mesh[x, y] = vertexMesh[x, y].clone();

            xRes = vertexMesh.xRes;
            yRes = vertexMesh.yRes;

            xResReciprocal = vertexMesh.xResReciprocal;
            yResReciprocal = vertexMesh.yResReciprocal;

        }

        /// <summary>
        /// Creates a mesh of the given resolution.
        /// </summary>
        public VertexMesh(int xRes, int yRes)
        {
            // res+1 samples per axis so both ends, 0 and 1, are included; e.g. xRes 4 gives x = 0,
            // 0.25, 0.5, 0.75, 1. Cells stay null until set.
            mesh = new Vertex[xRes + 1, yRes + 1];

            this.xRes = xRes;
            // Float division: xRes 0 gives an infinite reciprocal rather than an exception.
            xResReciprocal = 1f / xRes;

            this.yRes = yRes;
            yResReciprocal = 1f / yRes;
        }

        public VertexMesh(int xRes, int yRes, Primitive.ParamFuncDlg paramFunc)
            : this(xRes, yRes)
        {
            Vertex v;
            float x, y;
            
            for (int a = 0; a <= xRes; ++a)
            {
                x = xResReciprocal * a;
                for (int b = 0; b <= yRes; ++b)
                {
                    y = yResReciprocal * b;
                    v = paramFunc(x, y);
                    // Overwrites any texel paramFunc set, using the grid parameters in 0..1.
                    v.texel = new Pointf2d(x, y);
                    mesh[a, b] = v;
                }
            }
        }
        
        /// <summary>
        /// Gets the Vertex at a certain position.
        /// </summary>
        public Vertex this[int x, int y]
        {
            get{return mesh[x,y];}
            set { mesh[x, y] = value; }
        }

        public VertexMesh clone()
        {
            return new VertexMesh(this);
        }
    }
}
