using System;


namespace Vectrix3D.VxLib
{
    /// <summary>
    /// Csúcspont szín-, textúra-, normál- és tangensadatokkal
    /// </summary>
    public class Vertex : Pointf4d, ITypedCloneable<Vertex>
    {
        /// <summary>
        /// Színinformációt tárol a pont
        /// textúrázás esetén csak egyedüli térbeli pontként funkcionál
        /// </summary>
        public uint color = 0;

        /// <summary>
        /// Textúracsúcs pont
        /// </summary>
        public Pointf2d texel = new Pointf2d();        

        /// <summary>
        /// Csúcsponti normálvektor
        /// </summary>
        public Vectorf4d normal = Vectorf4d.ZeroVector();

        /// <summary>
        /// Érintö térbeli normálvektor (tangens vektor), ha bump-olás van
        /// </summary>
        public Vectorf4d tangent = null;
                
        /// <summary>
        /// Alapértelmezett konstruktor, origó.
        /// </summary>
        public Vertex() : this(0f, 0f, 0f) { }

        /// <summary>
        /// Konstruktor konstans értékekkel, de van texel
        /// </summary>
        /// <param name="x">x komponens</param>
        /// <param name="y">y komponens</param>
        /// <param name="z">z komponens</param>
        /// <param name="texel">textúrakomponens</param>
        public Vertex(float x, float y, float z, Pointf2d texel) : this(new Pointf4d(x, y, z))
        {
            // Stores the given Pointf2d itself, not a copy.
            this.texel = texel;
        }

        /// <summary>
        /// Konstruktor konstans értékekkel, de nincs textúracsúcs megadva csak pontinformáció
        /// </summary>
        /// <param name="x">x komponens</param>
        /// <param name="y">y komponens</param>
        /// <param name="z">z komponens</param>
        public Vertex(float x, float y, float z) : this(new Pointf4d(x, y, z)) {}

        /// <summary>
        /// Konstruktor térbeli pontinformáció alapján és textúracsúcspont
        /// </summary>
        /// <param name="p">térbeli pont alapján</param>
        /// <param name="texel">textúracsúcspont</param>
        public Vertex(Pointf4d p, Pointf2d texel) : this(p)
        {
            this.texel = texel;
        }

        /// <summary>
        /// Konstruktor térbeli pontinformáció alapján
        /// </summary>
        /// <param name="p">térbeli pont, amelynek koordinátáit átmásolja</param>
        public Vertex(Pointf4d p) : base(p) {}

        /// <summary>
        /// Mély másoló konstruktor.
        /// A csúcspontokat térbeli pontként mély másoljuk,
        /// de a textúrakoordinátákat sekélyen...
        /// </summary>
        /// <param name="v">masolt csucspont</param>
        public Vertex(Vertex v) : base(v)
        {
            // Position is copied through the base, but texel, normal and tangent are shared
            // references, so changing one in place changes both vertices.
            color = v.color;
            texel = v.texel;
            normal = v.normal;
            tangent = v.tangent;
        }
        
        /// <summary>
        /// Boolean flag értéke, ami detektálja hogy van-e színe a csúcspontnak
        /// vagy csak térbeli pont-e
        /// </summary>
        public bool hasColor
        {
            get
            {
                // A color of 0 means "no color", so a color value of exactly 0 cannot be told
                // apart from an uncolored vertex.
                return !(color == 0);
            }
        }
        
        /// <summary>
        /// Igaz, ha a textúracsúcspont létezik.
        /// </summary>
        public bool hasTexel
        {
            get
            {
                // texel starts as an empty Pointf2d, so this is true unless null was assigned.
                return !(this.texel == null);
            }
        }

        /// <summary>
        /// Csúcspont beállítása a cél csúcspont alapján adott mértékben (faktor szerint)
        /// </summary>
        /// <param name="target">cél pont</param>
        /// <param name="factor">eltérés a faktor értéke szerint</param>
        /// <returns>az új, interpolált csúcspont</returns>
        public Vertex cloneAdjustTo(Vertex target, float factor)
        {            
            // Linear interpolation: factor 0 gives this position, 1 gives target; e.g. x 2 toward
            // 6 at factor 0.25 gives 3.
            Vertex nv = new Vertex(this + factor * (target - this));
            // normal and tangent are not carried over; nv keeps the zero normal and the null
            // tangent.
            nv.color = (color != target.color) ? Blend.blendARGB(color, target.color, factor) : color;

            // If either side lacks a texel, nv keeps its default empty texel.
            if (hasTexel && target.hasTexel)
                nv.texel = texel + factor * (target.texel - this.texel);
            
            return nv;
        }

        public override string ToString()
        {
            return "Vertex(" + base.ToString() + ")";
        }

        public Vertex clone()
        {
            return new Vertex(this);
        }        
    }
}
