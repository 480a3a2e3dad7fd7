using System;
using System.Drawing;
using System.ComponentModel;

using Vectrix3D.VxLib;

namespace Vectrix3D.VxLib.Light
{
    /// <summary>
    /// Fényforrás alaposztály, amely színt, pozíciót és
    /// intenzitást tárol és a megvilágítást számolja.
    /// </summary>
    public class LightSource : CompositeShape, ITypedCloneable<LightSource>
    {
        /// <summary>
        /// A fényforrás színe
        /// </summary>
        protected uint lightCol;

        /// <summary>
        /// Konstruktor a mélymásoláshoz
        /// </summary>
        /// <param name="ls">mélymásolt fényforrás</param>
        protected LightSource(LightSource ls)
            : this(ls.Position.clone(), ls.lightCol)
        {
            // The chained constructor leaves intensity at its initial 1, so the source's value is
            // copied afterwards. Writing the field skips the clamp, which every value set through
            // Intensity has already passed.
            intensity = ls.intensity;
        }

        /// <summary>
        /// Alapértelmezett konstruktor,
        /// origóban lévő, nulla színű fényforrást konstruál.
        /// </summary>
        public LightSource() : this(Pointf4d.Origo(), 0)
        { }

        /// <summary>
        /// Konstruktor fényforrás specifikációval
        /// </summary>
        /// <param name="lightCol">fényforrás szine</param>
        public LightSource(uint lightCol) : this(Pointf4d.Origo(), lightCol)
        {}

        /// <summary>
        /// Konstruktor pozicíóinformációval ellátott fényforrás elôállításához
        /// Értelemszerüen fehér fényforrás lesz belöle.
        /// </summary>
        /// <param name="position">pozíció</param>
        public LightSource(Pointf4d position)
            : this(position, ARGB.fromColor(Color.White))
        { }

        /// <summary>
        /// A fényforrás pozíciója
        /// </summary>
        private Pointf4d pos;

        /// <summary>
        /// A fényforrás intenzitása 0-tól 1-ig, mint 0%-tól 100%-ig
        /// Alapértelmezettként 1-es intenzitás szerepel, mint 100%-os fényerô
        /// </summary>
        private float intensity = 1f;

        #region Konstruktorok
        /// <summary>
        /// Fényforrás elöállítása megadásokkal
        /// </summary>
        /// <param name="position">pozíció</param>
        /// <param name="lightCol">szín</param>
        public LightSource(Pointf4d position, uint lightCol)
        {
            // pos is set here, and base.translate is called below instead of the override. So pos,
            // which already holds position, is not transformed a second time.
            this.Position = position;
            this.lightCol = lightCol;
            // The light also appears in the scene as a labelled wireframe shape.
            this.properties["label"].Value = "PointLight";
            this.properties["material"].Value = new Material(Color.LightYellow);
            this.properties["shading"].Value = Vectrix3D.VxLib.PxRenderer.ShadingType.Wireframe;

            append(new Capsule(4, 2, 5f));
            base.translate(Matrixf4d.translationTo(position));
        }
        #endregion    

        #region Maszkolt transzformációk
        /// <summary>
        /// Forgatás, fényforrásnál hatástalan
        /// </summary>
        /// <param name="mx">mx</param>
        public override void rotate(Matrixf4d mx)
        {
        }

        /// <summary>
        /// Skálázás, fényforrásnál hatástalan
        /// </summary>
        /// <param name="mx">mx</param>
        public override void scale(Matrixf4d mx)
        {
        }

        /// <summary>
        /// Only translation reaches a light. It moves the stored position and the shape together,
        /// while rotate and scale are empty, so the light stays a point.
        /// </summary>
        public override void translate(Matrixf4d mx)
        {
            pos.applyTransform(mx); base.translate(mx);
        }
        #endregion
    
        #region Metódusok
        /// <summary>
        /// Transzformált másolat készítése
        /// </summary>
        /// <param name="m">mátrix</param>
        /// <returns>a transzformált másolat</returns>
        public virtual LightSource cloneTransform(Matrixf4d m)
        {
            // Works on the result of clone(), so this light's own pos field is not reassigned.
            LightSource ls = this.clone();
            ls.Position.applyTransform(m).perspectiveDivide();
            return ls;
        }
        #endregion        

        #region Property-k
        /// <summary>
        /// Browsable(false) hides the property from a PropertyGrid.
        /// </summary>
        [Browsable(false)]
        /// <summary>
        /// Position of light source (3D-Point)
        /// </summary>
        public Pointf4d Position
        {
            get { return this.pos; } set { this.pos = value; }
        }

        [Browsable(false)]
        /// <summary>
        /// Intensity of light, clamped to 0..1
        /// </summary>
        public float Intensity
        {
            get
            {
                return intensity;
            }
            set
            {
                // Out-of-range values are clamped: 1.5 becomes 1 and -0.2 becomes 0.
                intensity = Utils.clampf(value, 0f, 1f);
            }
        }
        #endregion

        #region Fényforrás osztályok metódusai

        /// <summary>
        /// Cosine of the angle between the normal and the direction to the light,
        /// clamped to 0..1
        /// </summary>
        /// <param name="normal">normal vector</param>
        /// <param name="point">lit point</param>
        /// <returns>winding factor</returns>
        protected virtual float winding(Vectorf4d normal, Pointf4d point)
        {
            // Back-facing points get 0 from the clamp. With a unit normal, a light 60° off the
            // normal gives 0.5.
            Vectorf4d ldir = Vectorf4d.normalize(Position - point);
            return Utils.clampf(Vectorf4d.dot(normal, ldir), 0f, 1f);
        }

        /// <summary>
        /// Decay factor by the distance of the point; no decay in the base class
        /// </summary>
        /// <param name="point">point store object</param>
        /// <returns>float value</returns>
        protected virtual float decay(Pointf4d point)
        {
            // No decay here; ExpDecayLight overrides it.
            return 1f;
        }

        /// <summary>
        /// Base equation for illumination
        /// </summary>
        /// <param name="material">material store object</param>
        /// <param name="normal">normal vector store object</param>
        /// <param name="viewer">camera vector store object</param>
        /// <param name="point">point store object</param>
        /// <returns>return lit color</returns>
        public virtual uint illuminate(Material material,
            Vectorf4d normal, Vectorf4d viewer, Pointf4d point)
        {
            // The base overloads return the input color unlit. Each subclass overrides only the
            // overloads it uses.
            return (material.Diffuse);
        }

        /// <summary>
        /// Base equation for illumination
        /// </summary>
        /// <param name="material">material store object</param>
        /// <param name="normal">normal vector store object</param>
        /// <param name="point">point store object</param>
        /// <returns>return lit color</returns>
        public virtual uint illuminate(Material material,
            Vectorf4d normal, Pointf4d point)
        {
            // ConstantLight, AmbientLight and DiffuseLight override only the color overload, so
            // for them this overload still returns material.Diffuse unchanged. FlatShader calls
            // this overload.
            return (material.Diffuse);
        }

        /// <summary>
        /// Base equation for illumination
        /// </summary>
        /// <param name="sourceCol">source color, material color</param>
        /// <param name="lightCol">light (source) color</param>
        /// <param name="normal">normal vector store object</param>
        /// <param name="point">point store object</param>
        /// <returns>return lit color</returns>
        public virtual uint illuminate(uint sourceCol, uint lightCol,
            Vectorf4d normal, Pointf4d point)
        {
            // Returns sourceCol unchanged; lightCol is ignored here.
            return sourceCol;
        }

        /// <summary>
        /// Make dup copy of the object instance
        /// </summary>
        /// <returns>the copy</returns>
        public virtual LightSource clone()
        {
            // Each subclass overrides clone with its own copy constructor, so a copy keeps its
            // runtime type. The casts in PhongLight rely on this.
            return new LightSource(this);
        }       
        #endregion        
    }

    /// <summary>
    /// A phong árnyékolási modell
    /// </summary>
    public class PhongLight : LightSource
    {
        /// <summary>
        /// Ambiens, közegfüggő fényviszony
        /// </summary>
        private AmbientLight ambientComp;

        /// <summary>
        /// Diffúz fényviszony
        /// </summary>
        private DiffuseLight diffuseComp;

        /// <summary>
        /// Tükröződő fényviszony
        /// </summary>
        private SpecularLight specularComp;

        /// <summary>
        /// Alapszín
        /// </summary>
        private uint color;

        /// <summary>
        /// Mély másoló konstruktor, a komponenseket is másolja
        /// </summary>
        /// <param name="phongLight">másolt fényforrás</param>
        public PhongLight(PhongLight phongLight) : base(phongLight)
        {
            // Each component is cloned through its own clone override, which builds a new object
            // of the same type. So the casts hold, and the copy gets its own component objects.
            this.ambientComp = (AmbientLight)phongLight.ambientComp.clone();
            this.diffuseComp = (DiffuseLight)phongLight.diffuseComp.clone();
            this.specularComp = (SpecularLight)phongLight.specularComp.clone();
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="position">pozició</param>
        /// <param name="lightCol">szín</param>
        public PhongLight(Pointf4d position, uint lightCol) : base(position, lightCol)
        {
            // Ambient is built at the origin, since its illuminate ignores position. Diffuse and
            // specular sit at the given position with a half-life of 5000. The color each stage
            // blends in is passed per call from the material.
            this.ambientComp = new AmbientLight(lightCol);
            ambientComp.Intensity = 1f;
            this.diffuseComp = new DiffuseLight(position, lightCol, 5000f);
            diffuseComp.Intensity = 1f;
            this.specularComp = new SpecularLight(position, 5000f);
            specularComp.Intensity = 1f;
        }

        #region Property-k
        /// <summary>
        /// Shown as a percentage: 50 sets all three components to 0.5, and 150 is clamped to 1. The
        /// getter reads only the ambient component, and the light's own Intensity is left as it is.
        /// </summary>
        [Category("Light physics")]
        [DisplayName("Intensity")]
        [Description("Intensity of light. Range: 0-100%.")]
        [DefaultValue(100f)]
        public float DecIntensity
        {
            get
            {
                return (100f * ambientComp.Intensity);
            }
            set
            {
                float v = Utils.clampf(0.01f*value, 0f, 1f);
                ambientComp.Intensity = diffuseComp.Intensity =
                specularComp.Intensity = v;
            }
        }

        /// <summary>
        /// Reading back after setting 0 gives PositiveInfinity, because ExpDecayLight stores 0 as
        /// infinity. The getter reads only the diffuse component.
        /// </summary>
        [DisplayName("Half-life distance")]
        [Description("Distance over witch the decay is 50%. Set 0 for infinity (no decay)." )]
        [DefaultValue(5000f)]
        [Category("Light physics")]
        public float HalfLifeDistance
        {
            get
            {
                return diffuseComp.HalfLifeDistance;
            }
            set
            {
                diffuseComp.HalfLifeDistance = specularComp.HalfLifeDistance = Utils.clampf(value, 0f, value);
            }
        }
        #endregion

        /// <summary>
        /// Transzformált másolat készítése, a komponensek pozícióit transzformálja
        /// </summary>
        /// <param name="m">mátrix</param>
        /// <returns>Returning variable as type of LightSource</returns>
        public override LightSource cloneTransform(Matrixf4d m)
        {
            // The cast holds because PhongLight.clone returns a PhongLight. Only the components'
            // positions are transformed, as illuminate uses those. The light's own Position is
            // left as it is.
            PhongLight ls = (PhongLight)this.clone();
            ls.ambientComp.Position.applyTransform(m).perspectiveDivide();
            ls.diffuseComp.Position.applyTransform(m).perspectiveDivide();
            ls.specularComp.Position.applyTransform(m).perspectiveDivide();
            return ls;
        }

        /// <summary>
        /// Fény megvilágítási folyamata
        /// </summary>
        /// <param name="material">anyag</param>
        /// <param name="normal">normálvektor</param>
        /// <param name="viewer">nézô vektor</param>
        /// <param name="point">pont</param>
        /// <returns>return lit color</returns>
        public override uint illuminate(Material material, Vectorf4d normal,
            Vectorf4d viewer, Pointf4d point)
        {
            // Ambient starts from black (0x0). Each later stage takes the previous stage's result
            // as its source color.
            color = ambientComp.illuminate(0x0, material.Ambient, normal, point);
            color = diffuseComp.illuminate(color, material.Diffuse, normal, point);
            color = specularComp.illuminate(color, material.Specular, material.Shinyness, normal, viewer, point);
            return color;
        }

        /// <summary>
        /// Fény megvilágítási folyamata
        /// </summary>
        /// <param name="material">anyag</param>
        /// <param name="normal">normálvektor</param>
        /// <param name="point">pont</param>
        /// <returns>return lit color</returns>
        public override uint illuminate(Material material, Vectorf4d normal, Pointf4d point)
        {
            // Without a viewer vector there is no specular stage.
            color = ambientComp.illuminate(0x0, material.Ambient, normal, point);
            color = diffuseComp.illuminate(color, material.Diffuse, normal, point);
            return color;
        }

        /// <summary>
        /// Make dup copy of the object instance
        /// </summary>
        /// <returns>the copy</returns>
        public override LightSource clone()
        {
            return new PhongLight(this);
        }
    }

    /// <summary>
    /// Szögfüggő, távolságtól független fényforrás
    /// </summary>
    public sealed class ConstantLight : LightSource
    {
        /// <summary>
        /// Másoló konstruktor
        /// </summary>
        /// <param name="sl">másolt objektum</param>
        private ConstantLight(ConstantLight sl)
            : base (sl) { }
        
        /// <summary>
        /// indítókonstruktor
        /// </summary>
        /// <param name="position">pozíció</param>
        /// <param name="color">szín</param>
        public ConstantLight(Pointf4d position, uint color) : base(position, color) { }
        
        /// <summary>
        /// Blends the light color into the source color
        /// by the intensity and the winding.
        /// </summary>
        /// <param name="sourceCol">source color, material color</param>
        /// <param name="lightCol">light (source) color</param>
        /// <param name="normal">normal vector store object</param>
        /// <param name="point">point store object</param>
        /// <returns>return lit color</returns>
        public override uint illuminate(uint sourceCol, uint lightCol,
            Vectorf4d normal, Pointf4d point)
        {
            // Both factors lie in 0..1: the winding through its clamp and Intensity through its
            // setter. Distance has no effect.
            return Blend.blendRGB(sourceCol, lightCol, this.Intensity * this.winding(normal, point));
        }

        public override LightSource clone()
        {
            return new ConstantLight(this);
        }
    }

    /// <summary>
    /// Ambiens fényviszony
    /// </summary>
    public sealed class AmbientLight : LightSource
    {
        /// <summary>
        /// Másoló konstruktor
        /// </summary>
        /// <param name="al">másolt objektum</param>
        private AmbientLight(AmbientLight al)
            : base(al) {}

        /// <summary>
        /// Indító konstruktor
        /// </summary>
        /// <param name="lightCol">fény színe</param>
        public AmbientLight(uint lightCol) : base(lightCol) {}

        /// <summary>
        /// Ambient light is independent of direction and distance,
        /// it blends the light color into the source color by the intensity.
        /// </summary>
        /// <param name="sourceCol">source color, material color</param>
        /// <param name="lightCol">light (source) color</param>
        /// <param name="normal">normal vector store object</param>
        /// <param name="point">point store object</param>
        /// <returns>return lit color</returns>
        public override uint illuminate(uint sourceCol, uint lightCol,
            Vectorf4d normal, Pointf4d point)
        {
            // Ignores normal and point, so the same amount of light reaches everywhere.
            return Blend.blendRGB(sourceCol, lightCol, this.Intensity);
        }

        /// <summary>
        /// Make dup copy of the object instance
        /// </summary>
        /// <returns>the copy</returns>
        public override LightSource clone()
        {
            return new AmbientLight(this);
        }

        /// <summary>
        /// Overriding update method with empty code
        /// </summary>
        public override void update()
        {
        }        
    }

    /// <summary>
    /// LightSource with exponential decay by distance
    /// </summary>
    public abstract class ExpDecayLight : LightSource
    {
        /// <summary>
        /// Decay constant
        /// </summary>
        private float lambda;

        /// <summary>
        /// Half-life distance
        /// </summary>
        private float halfLifeDist;

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="edl">light source object instance</param>
        protected ExpDecayLight(ExpDecayLight edl)
            : base(edl)
        {
            // Goes through the setter so lambda is recomputed. A source set to 0 reads back as
            // infinity, which the setter stores unchanged, giving lambda 0 again.
            this.HalfLifeDistance = edl.HalfLifeDistance;
        }

        /// <summary>
        /// Constructor with half-life distance
        /// </summary>
        /// <param name="halfLifeDist">half-life distance</param>
        protected ExpDecayLight(float halfLifeDist)
        {
            // Must use the property, not the field, or lambda stays 0 and there is no decay.
            this.HalfLifeDistance = halfLifeDist;
        }

        /// <summary>
        /// Half-life distance of decay; 0 means infinity (no decay)
        /// </summary>
        public float HalfLifeDistance
        {
            get
            {
                return halfLifeDist;
            }
            set
            {
                // 0 means no decay: infinity makes lambda 0, and Exp(0) is 1.
                halfLifeDist = (value == 0f ? float.PositiveInfinity : value);
                // lambda = ln 2 / half-life, with the log taken to base e given as a literal. With
                // a half-life of 5000, lambda is about 0.000139, and the decay is 0.5 at distance
                // 5000 and 0.25 at 10000.
                lambda = Mathf.Log(2f, 2.7182817f) / halfLifeDist;
            }
        }

        /// <summary>
        /// Exponential decay by the distance of the point from the light
        /// </summary>
        /// <param name="point">lit point</param>
        /// <returns>decay factor</returns>
        protected override float decay(Pointf4d point)
        {
            // For a positive half-life the factor falls from 1 at the light toward 0 with
            // distance.
            return Mathf.Exp(-this.lambda * Vectorf4d.lengthOf((Position - point)));
        }
    }

    /// <summary>
    /// Diffúz fényviszony távolság szerinti exponenciális csillapítással
    /// </summary>
    public class DiffuseLight : ExpDecayLight
    {
        /// <summary>
        /// mélymásoló konstruktor
        /// </summary>
        /// <param name="al">original objektum</param>
        private DiffuseLight(DiffuseLight al)
            : base(al)
        { }

        /// <summary>
        /// Konstruktor 
        /// </summary>
        /// <param name="position">pozíció</param>
        /// <param name="color">szín</param>
        /// <param name="halfLifeDist">felezési távolság</param>
        public DiffuseLight(Pointf4d position, uint color, float halfLifeDist) : base(halfLifeDist)
        {
            // Set directly, because the base chain built this light at the origin with color 0.
            // The assignment does not move the marker shape.
            this.Position = position;
            this.lightCol = color;
        }

        /// <summary>
        /// Blends the light color into the source color
        /// by the intensity, the winding and the decay.
        /// </summary>
        /// <param name="sourceCol">source color, material color</param>
        /// <param name="lightCol">light (source) color</param>
        /// <param name="normal">normal vector store object</param>
        /// <param name="point">point store object</param>
        /// <returns>return lit color</returns>
        public override uint  illuminate(uint sourceCol, uint lightCol,
            Vectorf4d normal, Pointf4d point)
        {
            // For a positive half-life all three factors lie in 0..1, so the product does too.
            return Blend.blendRGB(sourceCol, lightCol,
                this.Intensity * this.winding(normal, point) * this.decay(point));
        }        

        /// <summary>
        /// Clone method
        /// </summary>
        /// <returns>the copy</returns>
        public override LightSource clone()
        {
            return new DiffuseLight(this);
        }
    }

    /// <summary>
    /// Tükröződő fényviszony távolság szerinti exponenciális csillapítással
    /// </summary>
    public class SpecularLight : ExpDecayLight
    {
        /// <summary>
        /// LightDirection vektor
        /// </summary>
        private Vectorf4d lightDir;

        /// <summary>
        /// A fényirány tükörképe a normálvektorra
        /// </summary>
        private Vectorf4d lightReflection;
                
        /// <summary>
        /// Copy konstruktor
        /// </summary>
        /// <param name="sl">original objektum</param>
        private SpecularLight(SpecularLight sl)
            : base(sl)
        { }

        /// <summary>
        /// Konstruktor, a megadottak alap
        /// </summary>
        /// <param name="position">pozíció</param>
        /// <param name="halfLifeDist">felezési távolság</param>
        public SpecularLight(Pointf4d position, float halfLifeDist)
            : base(halfLifeDist)
        {
            this.Position = position;
        }

        /// <summary>
        /// Visszaadja a tükröződés mértékét a tükrözött fényirány és a nézőirány alapján
        /// </summary>
        /// <param name="normal">normalvektor</param>
        /// <param name="viewer">nézőirány vektor</param>
        /// <param name="point">pont</param>
        /// <param name="shinyness">fényesség kitevő</param>
        /// <returns>a tükröződés mértéke</returns>
        private float specularity(Vectorf4d normal, Vectorf4d viewer, Pointf4d point, float shinyness)
        {
            // Stored in fields only as scratch; each call recomputes them before use.
            this.lightDir = Vectorf4d.normalize(Position - point);
            this.lightReflection = Vectorf4d.reflection(lightDir, normal);
            // The cosine is clamped to 0..1 before Pow, so the highlight vanishes past 90°. A
            // higher shinyness narrows it: 0.9 raised to 10 is about 0.35.
            return Mathf.Pow(
                Utils.clampf(Vectorf4d.dot(lightReflection, viewer), 0f, 1f), shinyness
                            );
        }

        /// <summary>
        /// Blends the light color into the source color
        /// by the intensity, the decay and the specularity.
        /// </summary>
        /// <param name="sourceCol">source color, material color</param>
        /// <param name="lightCol">light (source) color</param>
        /// <param name="shinyness">shinyness of material, exponent for specularity</param>
        /// <param name="normal">normal vector store object</param>
        /// <param name="viewer">viewer vector store object</param>
        /// <param name="point">point store object</param>
        /// <returns>return lit color</returns>
        public uint illuminate(uint sourceCol, uint lightCol, float shinyness,
            Vectorf4d normal, Vectorf4d viewer, Pointf4d point)
        {
            // Unlike DiffuseLight there is no winding factor; the normal enters only through the
            // reflection.
            return Blend.blendRGB(sourceCol, lightCol,
                this.Intensity * this.decay(point) *
                this.specularity(normal, viewer, point, shinyness)
            );
        }

        public override LightSource clone()
        {
            return new SpecularLight(this);
        }
    }
}
