namespace Vectrix3D.VxLib
{
    /// <summary>
    /// 2D skaláris pont.
    /// Lebegőpontos, módosítható (mutable) adattagokkal.
    /// </summary>
    public class Pointf2d : ITypedCloneable<Pointf2d>
    {   
        /// <summary>
        /// A pont vízszintes koordinátaértéke.
        /// </summary>
        public float x;

        /// <summary>
        /// A pont függőleges koordinátaértéke.
        /// </summary>
        public float y;

        /// <summary>
        /// Alapértelmezett konstruktor,
        /// origó koordinátáival inicializálja.
        /// </summary>
        public Pointf2d() : this(0f, 0f)
        { }
       
        /// <summary>
        /// Konstruktor, a megadott értékekkel inicializálja.
        /// </summary>
        /// <param name="x">kezdő x koordináta,
        /// vízszintes vektorkoordináta.</param>
        /// <param name="y">kezdő y koordináta,
        /// függőleges vektorkoordináta.</param>
        public Pointf2d(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        /// <summary>
        /// Mélymásoló konstruktor.
        /// </summary>
        /// <param name="p">a másolandó objektum</param>
        public Pointf2d(Pointf2d p) : this(p.x, p.y)
        { }

        #region Pont operátorok
        /// <summary>
        /// Összeadás pont-pont.
        /// </summary>
        /// <param name="p1">összeadandó ponti koordinátatag</param>
        /// <param name="p2">összeadandó ponti koordinátatag</param>
        /// <returns>összeadott koordináták új ponti objektumként</returns>
        public static Pointf2d operator +(Pointf2d p1, Pointf2d p2)
        {
            return new Pointf2d(p1.x + p2.x, p1.y + p2.y);
        }

        /// <summary>
        /// Kivonás pont-pont.
        /// </summary>
        /// <param name="p1">kisebbítendő ponti koordinátatag</param>
        /// <param name="p2">kivonandó ponti koordinátatag</param>
        /// <returns>kivont koordináták új ponti objektumként</returns>
        public static Pointf2d operator -(Pointf2d p1, Pointf2d p2)
        {
            return new Pointf2d(p1.x - p2.x, p1.y - p2.y);
        }

        /// <summary>
        /// Skaláris szorzás, szám-pont.
        /// </summary>
        /// <param name="s">valós szám</param>
        /// <param name="p">ponti koordinátatag</param>
        /// <returns>koordináták * skalár eredménye új ponti objektummal</returns>
        public static Pointf2d operator *(float s, Pointf2d p)
        {
            return new Pointf2d(s * p.x, s * p.y);
        }

        /// <summary>
        /// Skaláris szorzás, pont-szám.
        /// </summary>
        /// <param name="p">ponti koordinátatag</param>
        /// <param name="s">valós szám</param>
        /// <returns>a bal oldali skaláris szorzás eredménye új pontként</returns>
        public static Pointf2d operator *(Pointf2d p, float s)
        {
            // This delegates to the scalar-first form, so both operand orders give identical
            // results.
            return s * p;
        }

        /// <summary>
        /// Osztás pont-pont.
        /// </summary>
        /// <param name="p1">osztandó ponti koordinátatag</param>
        /// <param name="p2">osztó ponti koordinátatag</param>
        /// <returns>koordinátaosztás eredménye új ponti objektumként;
        /// A művelet definiálatlan ha a nevező bármely komponense zéró.</returns>
        public static Pointf2d operator /(Pointf2d p1, Pointf2d p2)
        {
            // Division is per component. A zero divisor component does not throw: float division
            // yields infinity or NaN in that component.
            return new Pointf2d(p1.x / p2.x, p1.y / p2.y);
        }

        /// <summary>
        /// Value divided by point.
        /// </summary>
        /// <param name="s">osztandó érték</param>
        /// <param name="p">ponti koordinátatag</param>
        /// <returns>a számos osztás eredménye új ponti objektumként;
        /// A művelet definiálatlan ha a nevező bármely komponense zéró.</returns>
        public static Pointf2d operator /(float s, Pointf2d p)
        {
            // Each component is the reciprocal scaled by s. For example, 2/(4;0.5) gives (0.5;4),
            // and a zero component becomes infinity or NaN.
            return new Pointf2d(s / p.x, s / p.y);            
        }

        /// <summary>
        /// Osztás pont-szám.
        /// </summary>
        /// <param name="p">ponti koordinátatag</param>
        /// <param name="s">osztó érték</param>
        /// <returns>pont osztása számmal új ponti objektumként</returns>
        public static Pointf2d operator /(Pointf2d p, float s)
        {
            return new Pointf2d(p.x / s, p.y / s);
        }
        #endregion

        /// <summary>
        /// Vektoriális szorzat a p1-ből p2-be és p3-ba mutató vektorokra.
        /// </summary>
        /// <param name="p1">közös kezdőpont</param>
        /// <param name="p2">első vektor végpontja</param>
        /// <param name="p3">második vektor végpontja</param>
        /// <returns>a vektoriális szorzat skalár értéke</returns>
        public static float cross(Pointf2d p1, Pointf2d p2, Pointf2d p3)
        {
            // Scalar z of the cross product of (p2-p1) and (p3-p1), equal to twice the signed
            // triangle area. For example, p1=(0,0), p2=(1,0), p3=(0,1) gives 1*1-0*0 = 1. The
            // result is zero when the points are collinear and changes sign when p2 and p3 are
            // swapped.
            return (p2.x - p1.x) * (p3.y - p1.y) - (p3.x - p1.x) * (p2.y - p1.y);
        }

        public override string ToString()
        {
            return string.Format("Pt2d({0};{1})", x.ToString(), y.ToString());
        } 

        /// <summary>
        /// Metódus a példány mélymásolatának készítéséhez
        /// </summary>
        /// <returns>mélymásolat</returns>
        public Pointf2d clone()
        {
            return new Pointf2d(this);
        }
    }


    /// <summary>
    /// 3+1D-s pont osztály, ami egy 2D skaláris pont származtatása 
    /// z és homogén w komponenssel
    /// </summary>
    public class Pointf4d : Pointf2d, ITypedCloneable<Pointf4d>
    {
        /// <summary>
        /// Z komponensű tárolója a pontnak.
        /// </summary>
        public float z;

        /// <summary>
        /// Homogén vektor komponense
        /// </summary>
        public float w;

        /// <summary>
        /// 3D alapú pont, 4. komponense egyes.
        /// </summary>
        /// <param name="x">x komponens</param>
        /// <param name="y">y komponens</param>
        /// <param name="z">z komponens</param>
        public Pointf4d(float x, float y, float z) : this(x, y, z, 1.0f)
        { }            

        /// <summary>
        /// 4D alapú pont.
        /// </summary>
        /// <param name="x">x komponens</param>
        /// <param name="y">y komponens</param>
        /// <param name="z">z komponens</param>
        /// <param name="w">w komponens</param>
        public Pointf4d(float x, float y, float z, float w) : base(x, y)
        {
            this.z = z; this.w = w;
        }

        /// <summary>
        /// Copy konstruktor 3+1D-sre
        /// </summary>
        /// <param name="p">másolandó pont</param>
        public Pointf4d(Pointf4d p) : this(p.x, p.y, p.z, p.w)
        { }

        #region Pont operátorok
        /// <summary>
        /// Pont-pont összeadási művelet
        /// </summary>
        /// <param name="p1">pont 1</param>
        /// <param name="p2">pont 2</param>
        /// <returns>összeadás eredménye</returns>
        public static Pointf4d operator +(Pointf4d p1, Pointf4d p2)
        {
            // The three-argument constructor always sets w to 1, so both operands' w values are
            // dropped. The same holds for the other operators below.
            return new Pointf4d(p1.x + p2.x, p1.y + p2.y, p1.z + p2.z);
        }

        /// <summary>
        /// Pont-vektor összeadási művelet
        /// </summary>
        /// <param name="p">pont</param>
        /// <param name="v">vektor</param>
        /// <returns>összeadás eredménye</returns>
        public static Pointf4d operator +(Pointf4d p, Vectorf4d v)
        {
            return new Pointf4d(p.x + v.x, p.y + v.y, p.z + v.z);
        }

        /// <summary>
        /// Pont-pont kivonás
        /// </summary>
        /// <param name="p1">pont 1</param>
        /// <param name="p2">pont 2</param>
        /// <returns>kivonás eredménye vektorként, mivel két pont különbsége mindig csak egy vektor</returns>
        public static Vectorf4d operator -(Pointf4d p1, Pointf4d p2)
        {
            // The difference is returned as a Vectorf4d built from x, y and z only. Neither
            // operand's w enters the result.
            return new Vectorf4d(p1.x - p2.x, p1.y - p2.y, p1.z - p2.z);
        }

        /// <summary>
        /// Szimpla negálás
        /// </summary>
        /// <param name="p">negálandó pont</param>
        /// <returns>az origóra tükrözött új pont</returns>
        public static Pointf4d operator -(Pointf4d p)
        {
            // Only x, y and z are negated; the result's w is 1 whatever p.w was.
            return new Pointf4d(-p.x, -p.y, -p.z);
        }

        /// <summary>
        /// Skaláris szorzás balról
        /// </summary>
        /// <param name="p">ponti koordinátatag</param>
        /// <param name="s">valós szám</param>
        /// <returns>koordináták * skalár eredménye új ponti objektummal</returns>
        public static Pointf4d operator *(Pointf4d p, float s)
        {
            return new Pointf4d(p.x * s, p.y * s, p.z * s);
        }

        /// <summary>
        /// Skaláris szorzás jobbról
        /// </summary>
        /// <param name="s">valós szám</param>
        /// <param name="p">ponti koordinátatag</param>
        /// <returns>koordináták * skalár eredménye új ponti objektummal</returns>
        public static Pointf4d operator *(float s, Pointf4d p)
        {
            return p * s;
        }

        /// <summary>
        /// Pont-skalár osztás, implementáció pontszorzásból reciprok képzésével
        /// </summary>
        /// <param name="p">pont</param>
        /// <param name="s">skalár</param>
        /// <returns>osztás eredménye</returns>
        public static Pointf4d operator /(Pointf4d p, float s)
        {
            // The reciprocal is formed once and then multiplied in. s = 0 gives infinite x, y and
            // z with w still 1.
            return p * (1.0f / s);
        }
        #endregion

        /// <summary>
        /// Pont koordináta transzformációja.
        /// </summary>
        /// <param name="m">transzformációs mátrix</param>
        /// <returns>a transzformált pont referenciájával tér vissza</returns>
        public Pointf4d applyTransform(Matrixf4d m)
        {
            // The product is a separate point whose components are copied back. Every holder of
            // this reference sees the change, and returning this allows chaining.
            Pointf4d p = m * this;

            x = p.x;
            y = p.y;
            z = p.z;
            w = p.w;
            return this;
        }

        /// <summary>
        /// Pont másolatának koordináta transzformációja,
        /// visszatérése a transzformált másolattal.
        /// </summary>
        /// <param name="m">transzformációs mátrix</param>
        /// <returns>a transzformált másolattal tér vissza</returns>
        public Pointf4d getApplyTransform(Matrixf4d m)
        {
            // The clone is transformed, so the original stays unchanged.
            return clone().applyTransform(m);
        }

         /// <summary>
         /// Az x és y koordináta osztása a w komponenssel;
         /// zéró w esetén nem történik osztás.
         /// </summary>
         /// <returns>a normalizált objektummal tér vissza</returns>
        public Pointf4d perspectiveDivide()
        {
            // Only x and y are divided; z and w are kept. For example, (4;6;z;2) becomes
            // (2;3;z;2). A w of zero counts as 1 and leaves the point as it is. Because w is not
            // reset to 1, a second call divides again.
            x /= (w == 0.0f ? 1.0f : w); y /= (w == 0.0f ? 1.0f : w);
            return this;
        }

        /// <summary>
        /// Origó
        /// </summary>
        /// <returns>origó új példányként</returns>
        public static Pointf4d Origo()
        {
            // A fresh instance is returned on every call, so callers may mutate it in place.
            return new Pointf4d(0f, 0f, 0f);
        }

        public override string ToString()
        {
            // The base text is embedded, so the output nests, e.g. "Pt4d(Pt2d(1;2);3;1)". The
            // float ToString calls follow the current culture, so the decimal separator can vary.
            return string.Format("Pt4d({0};{1};{2})", base.ToString(), z.ToString(), w.ToString());
        }

        /// <summary>
        /// This hides the base clone rather than overriding it. Called through a Pointf2d
        /// reference, it returns a Pointf2d with only x and y.
        /// </summary>
        public Pointf4d clone()
        {
            return new Pointf4d(this);
        }
    }
}
