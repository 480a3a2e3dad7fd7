using System.Linq;
using Vectrix3D.VxLib.Light;

namespace Vectrix3D.VxLib
{
    /// <summary>
    /// Szinezö, amivel árnyékolt, textúrázott, átlátszó alakzatok fényviszonyait lehet meghatározni
    /// </summary>
    internal class GouraudShader : ShaderBase
    {
        /// <summary>
        /// Az alakzat egyszínű textúrája
        /// </summary>
        protected DiffuseMap texture;

        /// <summary>
        /// Az alakzat átlátszósági textúrája
        /// </summary>
        protected AlphaMap alpha;

        /// <summary>
        /// Ha tükröződő felület, itt a kubikus környezettextúra
        /// </summary>
        protected CubeMap cube;

        /// <summary>
        /// Saját anyagtulajdonság
        /// Szín, ha nincs egyszínű textúra
        /// </summary>
        protected Material baseMaterial;

        /// <summary>
        /// Végsö fényviszonyok szineinek információtárolója
        /// </summary>
        protected uint finalColor;

        /// <summary>
        /// Alapkonstruktor.
        /// Paraméterben megadottakkal inicializálja a tagváltozókat.
        /// </summary>
        /// <param name="zBuff">a rasztericáció alatt álló render puffer</param>
        /// <param name="light">a jelenet szerkezetéböl származtatott objektummal adható át</param>
        /// <param name="camera">a jelenet szerkezetéböl származtatott objektummal adható át</param>
        public GouraudShader(ZBuffer zBuff, LightSource light, Camera camera)
            : base(zBuff, light, camera)
        { }

        /// <summary>
        /// Színek interpolációja adott raszteregység adott háromszög csúcspont színadatai alapján.
        /// </summary>
        /// <param name="t">a rasztericálandó háromszög</param>
        /// <param name="ru">a rasztericálandó raszteregység</param>
        /// <returns>színinformáció egész számként</returns>
        protected uint interpolateRGB(Triangle t, RasterUnit ru)
        {
            return Blend.blend3RGB(t.v1.color, t.v2.color, ru.b2, t.v3.color, ru.b3);
        }

        /// <summary>
        /// Átlátszóság interpolációja adott raszteregység adott háromszög csúcspont
        /// pontalfa adatai alapján.
        /// </summary>
        /// <param name="t">a rasztericálandó háromszög</param>
        /// <param name="ru">a rasztericálandó raszteregység</param>
        /// <returns>a pontalfa egész számként</returns>
        protected byte interpolateAlpha(Triangle t, RasterUnit ru)
        {
            return Blend.blend3A(ARGB.getAlpha(t.v1.color), ARGB.getAlpha(t.v2.color), ru.b2, ARGB.getAlpha(t.v3.color), ru.b3);
        }

        /// <summary>
        /// Normálvektor interpolációja adott raszteregység adott háromszög
        /// csúcsnormál adatai alapján.
        /// </summary>
        /// <param name="t">a rasztericálandó háromszög</param>
        /// <param name="ru">a rasztericálandó raszteregység</param>
        /// <returns>normálvektor</returns>
        protected Vectorf4d interpolateNormal(Triangle t, RasterUnit ru)
        {
            return Vectorf4d.normalize(ru.b1 * t.v1.normal + ru.b2 * t.v2.normal + ru.b3 * t.v3.normal);
        }

        /// <summary>
        /// Háromszög árnyékolása árnyékolási sorozat segítségével.
        /// Egyszínü, a csúcspontok szineivel interpolált értékeket használ.
        /// </summary>
        /// <param name="t">a rasztericálandó háromszög</param>
        /// <param name="prop">tulajdonságtábla kollekció</param>
        /// <param name="tfm">globális objektummátrix</param>
        public override void shadeTriangle(Triangle t, ShapePropertyBag prop, Matrixf4d tfm)
        {
            var raster = createRaster(t);

            baseMaterial = ((Material)prop["material"].Value).clone();

            /* Textúrák keresése.
             * Ha nincs, akkor a csúcspontok szineinek interpolációjával
             * számolunk.
             */
            if (prop["diffusemap"].HasPresentValue)
            {
                texture = (DiffuseMap)prop["diffusemap"].Value;
                texture.beginRead();
                foreach (RasterUnit ru in raster)
                {
                    ru.diffuse = texture.read(ru.texel);
                }
                texture.endRead();
            }
            else
            {
                foreach (RasterUnit ru in raster)
                {
                    ru.diffuse = interpolateRGB(t, ru);
                }
            }

            if (prop["alphamap"].HasPresentValue)
            {
                alpha = (AlphaMap)prop["alphamap"].Value;
                alpha.beginRead();
                foreach (RasterUnit ru in raster)
                {
                    ru.alpha = alpha.read(ru.texel);
                }
                alpha.endRead();
            }
            else
            {
                foreach (RasterUnit ru in raster)
                {
                    ru.alpha = interpolateAlpha(t, ru);
                }
            }

            foreach (RasterUnit ru in raster)
            {
                zBuff.push(ru.point, ARGB.setAlpha(ru.diffuse, ru.alpha));
            }
        }

        /// <summary>
        /// Vonal árnyékolása árnyékolási sorozat felhasználásával.
        /// Vonal szineit a végpontokban kapott szinadatokból lineárisan interpolálja.
        /// </summary>
        /// <param name="s">a szakasz</param>
        public override void shadeSegment(Segment s)
        {
            float hosszusag = s.v2.x - s.v1.x;
            float hosszusag2 = s.v2.y - s.v1.y;
            float hosszusag3 = s.v2.z - s.v1.z;

            #region vonalazó algoritmus
            if (Mathf.Sqrt(hosszusag * hosszusag + hosszusag2 * hosszusag2 + hosszusag3 * hosszusag3) >= 1f)
            {
                float meret = Mathf.Abs(hosszusag); float meret2 = Mathf.Abs(hosszusag2);
                float meret3 = Mathf.Abs(hosszusag3);
                float dx, dy, dz, felezo, felezo2, lel, a;
                int ptx, pmaxx, spty, stepsign;

                if (meret > meret2)
                {
                    /* x a vonal hossza, azon végigmegyek */
                    dy = (meret2 / meret) * Mathf.Sign(hosszusag2); felezo = s.v1.y - dy;
                    dz = (meret3 / meret) * Mathf.Sign(hosszusag3);
                    felezo2 = s.v1.z - dz;

                    lel = 1f / meret; a = -lel;
                    stepsign = Mathf.Signi(hosszusag);
                    pmaxx = (int)s.v2.x + stepsign;
                    for (ptx = (int)s.v1.x; ptx != pmaxx; ptx += stepsign)
                    {
                        felezo += dy; int aka;
                        aka = (int)(felezo2 += dz); a += lel;
                        spty = Mathf.Truncate(felezo);
                        float arle1, arle2, arle3, arle4;
                        arle1 = felezo - spty;
                        arle4 = 0.75F - Mathf.Abs((arle1 - 0.5F)) * 0.5F;
                        arle2 = Mathf.Max(0.5F - arle1 * 0.8F, 0f);
                        arle3 = Mathf.Max(0.5F - (1f - arle1) * 0.8f, 0f);
                        zBuff.push(ptx, spty - 1, aka,
                                    ARGB.setAlpha(Blend.blendARGB(s.v1.color, s.v2.color, a), arle2));
                        zBuff.push(ptx, spty + 1, aka,
                                    ARGB.setAlpha(Blend.blendARGB(s.v1.color, s.v2.color, a), arle3));
                        zBuff.push(ptx, spty, aka,
                                    ARGB.setAlpha(Blend.blendARGB(s.v1.color, s.v2.color, a), arle4));
                    }
                }
                else
                {
                    /* y a vonal hossza, azon végigmegyek */
                    dx = (meret / meret2) * Mathf.Sign(hosszusag); felezo = s.v1.x - dx;
                    dz = (meret3 / meret2) * Mathf.Sign(hosszusag3);
                    felezo2 = s.v1.z - dz;
                    lel = 1f / meret2; a = -lel;
                    stepsign = Mathf.Signi(hosszusag2);
                    pmaxx = (int)s.v2.y + stepsign;
                    for (ptx = (int)s.v1.y; ptx != pmaxx; ptx += stepsign)
                    {
                        felezo += dx; int aka;
                        aka = (int)(felezo2 += dz); a += lel;
                        spty = Mathf.Truncate(felezo);
                        float arle1, arle2, arle3, arle4;
                        arle1 = felezo - spty;
                        arle4 = 0.75F - Mathf.Abs((arle1 - 0.5F)) * 0.5F;
                        arle2 = Mathf.Max(0.5F - arle1 * 0.8F, 0f);
                        arle3 = Mathf.Max(0.5F - (1f - arle1) * 0.8f, 0f);
                        zBuff.push(spty - 1, ptx, aka,
                                    ARGB.setAlpha(Blend.blendARGB(s.v1.color, s.v2.color, a), arle2));
                        zBuff.push(spty + 1, ptx, aka,
                                    ARGB.setAlpha(Blend.blendARGB(s.v1.color, s.v2.color, a), arle3));
                        zBuff.push(spty, ptx, aka,
                                    ARGB.setAlpha(Blend.blendARGB(s.v1.color, s.v2.color, a), arle4));
                    }
                }
            #endregion
            }
        }
    }
}
