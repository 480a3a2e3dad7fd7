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
            // Only b2 and b3 are passed; the v1 weight is left to Blend.blend3RGB.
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
            // A weighted sum of unit normals is generally shorter than unit length, so it is
            // renormalised. At b1 = b2 = 0.5 between normals 90° apart, the length is about 0.71.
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
            // The raster is built once and filled in passes: diffuse, then alpha, then the push.
            // Both passes must run before pushing, since the push reads both fields.
            var raster = createRaster(t);

            baseMaterial = ((Material)prop["material"].Value).clone();

            /* Textúrák keresése.
             * Ha nincs, akkor a csúcspontok szineinek interpolációjával
             * számolunk.
             */
            if (prop["diffusemap"].HasPresentValue)
            {
                texture = (DiffuseMap)prop["diffusemap"].Value;
                // Reads from the map are bracketed by beginRead and endRead.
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

            // Alpha is chosen independently of diffuse, so a texture color can be paired with
            // interpolated vertex alpha, and the reverse.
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
                // The diffuse value's own alpha is replaced by the result of the alpha pass.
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
            float dx = s.v2.x - s.v1.x;
            float dy = s.v2.y - s.v1.y;
            float dz = s.v2.z - s.v1.z;

            #region vonalazó algoritmus
            // Segments shorter than one unit draw nothing.
            if (Mathf.Sqrt(dx * dx + dy * dy + dz * dz) >= 1f)
            {
                float ax = Mathf.Abs(dx); float ay = Mathf.Abs(dy);
                float az = Mathf.Abs(dz);
                float minorStep, zStep, minor, z, blendStep, blend;
                int major, majorEnd, minorPixel, majorStep;

                // Walks the longer of x and y one pixel per step. minor, z and blend start one
                // step back because each is advanced at the top of the loop.
                if (ax > ay)
                {
                    /* x a vonal hossza, azon végigmegyek */
                    minorStep = (ay / ax) * Mathf.Sign(dy); minor = s.v1.y - minorStep;
                    zStep = (az / ax) * Mathf.Sign(dz);
                    z = s.v1.z - zStep;

                    // blend runs from 0 at v1 toward 1 at v2 in steps of 1/ax. With integer ends
                    // and ax = 4, the five pixels get 0, 0.25, 0.5, 0.75 and 1.
                    blendStep = 1f / ax; blend = -blendStep;
                    majorStep = Mathf.Signi(dx);
                    majorEnd = (int)s.v2.x + majorStep;
                    for (major = (int)s.v1.x; major != majorEnd; major += majorStep)
                    {
                        minor += minorStep; int zPixel;
                        zPixel = (int)(z += zStep); blend += blendStep;
                        // Antialiasing: three pixels are written across the minor axis, weighted
                        // by where the exact minor position falls within its pixel. A fraction of
                        // 0.5 gives a centre of 0.75 and both neighbours 0.1. A fraction of 0
                        // gives a centre of 0.5, before 0.5 and after 0. A fraction of 0.9 gives a
                        // centre of 0.55, before 0 and after 0.42.
                        minorPixel = Mathf.Truncate(minor);
                        float fraction, alphaBefore, alphaAfter, alphaCentre;
                        fraction = minor - minorPixel;
                        alphaCentre = 0.75F - Mathf.Abs((fraction - 0.5F)) * 0.5F;
                        alphaBefore = Mathf.Max(0.5F - fraction * 0.8F, 0f);
                        alphaAfter = Mathf.Max(0.5F - (1f - fraction) * 0.8f, 0f);
                        zBuff.push(major, minorPixel - 1, zPixel,
                                    ARGB.setAlpha(Blend.blendARGB(s.v1.color, s.v2.color, blend), alphaBefore));
                        zBuff.push(major, minorPixel + 1, zPixel,
                                    ARGB.setAlpha(Blend.blendARGB(s.v1.color, s.v2.color, blend), alphaAfter));
                        zBuff.push(major, minorPixel, zPixel,
                                    ARGB.setAlpha(Blend.blendARGB(s.v1.color, s.v2.color, blend), alphaCentre));
                    }
                }
                else
                {
                    /* y a vonal hossza, azon végigmegyek */
                    minorStep = (ax / ay) * Mathf.Sign(dx); minor = s.v1.x - minorStep;
                    zStep = (az / ay) * Mathf.Sign(dz);
                    z = s.v1.z - zStep;
                    blendStep = 1f / ay; blend = -blendStep;
                    majorStep = Mathf.Signi(dy);
                    majorEnd = (int)s.v2.y + majorStep;
                    for (major = (int)s.v1.y; major != majorEnd; major += majorStep)
                    {
                        // The y-major branch mirrors the x-major one with x and y swapped.
                        minor += minorStep; int zPixel;
                        zPixel = (int)(z += zStep); blend += blendStep;
                        minorPixel = Mathf.Truncate(minor);
                        float fraction, alphaBefore, alphaAfter, alphaCentre;
                        fraction = minor - minorPixel;
                        alphaCentre = 0.75F - Mathf.Abs((fraction - 0.5F)) * 0.5F;
                        alphaBefore = Mathf.Max(0.5F - fraction * 0.8F, 0f);
                        alphaAfter = Mathf.Max(0.5F - (1f - fraction) * 0.8f, 0f);
                        zBuff.push(minorPixel - 1, major, zPixel,
                                    ARGB.setAlpha(Blend.blendARGB(s.v1.color, s.v2.color, blend), alphaBefore));
                        zBuff.push(minorPixel + 1, major, zPixel,
                                    ARGB.setAlpha(Blend.blendARGB(s.v1.color, s.v2.color, blend), alphaAfter));
                        zBuff.push(minorPixel, major, zPixel,
                                    ARGB.setAlpha(Blend.blendARGB(s.v1.color, s.v2.color, blend), alphaCentre));
                    }
                }
            #endregion
            }
        }
    }
}
