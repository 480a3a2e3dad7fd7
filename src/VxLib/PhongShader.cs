using Vectrix3D.VxLib.Light;

namespace Vectrix3D.VxLib
{
    /// <summary>
    /// Szinezö, amivel árnyékolt, textúrázott, átlátszó, bump-olt (normálvektorok eltérítése alapján ún: "kiemelkedö") 
    /// alakzatok fényviszonyait lehet meghatározni
    /// Továbbá tükröződés generálása kubikus környezettextúra alapján
    /// </summary>
    internal class PhongShader : GouraudShader
    {
        /// <summary>
        /// Interpolált, vagy bump-olt normálvektor tárolója
        /// </summary>
        private Vectorf4d inormal;

        /// <summary>
        /// Érintö térbeli normálvektor (tangens vektor), ha bump-olás van
        /// </summary>
        private Vectorf4d itangent;

        /// <summary>
        /// Binormál (a normál és a tangens vektoriális szorzata)
        /// </summary>
        private Vectorf4d binormal;

        /// <summary>
        /// A kamera felé mutató nézőirány vektora
        /// </summary>
        private Vectorf4d viewer;

        /// <summary>
        /// Az érintöterbeli transzformációhoz szükséges transzformációs mátrix.
        /// </summary>
        private Matrixf4d tangentSpaceTfm;

        /// <summary>
        /// Bump-oláshoz ("domborúság"-modellezés) szükséges térképadatok
        /// </summary>
        private BumpMap bump;

        /// <summary>
        /// Phong szinezö konstruktora, inicializálás
        /// </summary>
        /// <param name="zBuff">a rasztericálandó renderpuffer</param>
        /// <param name="light">jelenet fényforrásából származtatott objektum</param>
        /// <param name="camera">jelenet kamerájából származtatott objektum</param>
        public PhongShader(ZBuffer zBuff, LightSource light, Camera camera)
            : base(zBuff, light, camera)
        { }

        /// <summary>
        /// Háromszög árnyékolása árnyékolási sorozat segítségével.
        /// Pontonkénti normálvektorral és megvilágítással számol.
        /// </summary>
        /// <param name="t">a rasztericálandó háromszög</param>
        /// <param name="prop">a tulajdonságtábla kollekció</param>
        /// <param name="objTfm">globális objektummátrix</param>
        public override void shadeTriangle(Triangle t, ShapePropertyBag prop, Matrixf4d objTfm)
        {
            var raster = createRaster(t);

            // The material is cloned because the last loop overwrites its Diffuse and Specular for
            // every raster unit. Without the copy, the shared material in the property bag would
            // keep the last pixel's colors.
            baseMaterial = ((Material)prop["material"].Value).clone();

            /* Textúrák keresése.
             * Ha nincs, akkor a csúcspontok szineinek interpolációjával
             * számolunk.
             */
            if (prop["diffusemap"].HasPresentValue)
            {
                texture = (DiffuseMap)prop["diffusemap"].Value;
                // Reads from the map are bracketed by beginRead and endRead, here and in the
                // alpha, bump and cube passes.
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

            /* Normalvektorok eltérítése, "domborúság", bump-olás */
            if (prop["bumpmap"].HasPresentValue)
            {
                bump = (BumpMap)prop["bumpmap"].Value;
                bump.beginRead();
                foreach (RasterUnit ru in raster)
                {
                    inormal = interpolateNormal(t, ru);
                    // Each vertex tangent is scaled by its own w before the barycentric blend, so
                    // a vertex with negative w points its tangent the other way. The sum is
                    // normalized again because the weighted blend is generally not unit length.
                    itangent = Vectorf4d.normalize(
                                                ru.b1      * t.v1.tangent * t.v1.tangent.w +
                                                ru.b2      * t.v2.tangent * t.v2.tangent.w +
                                                ru.b3      * t.v3.tangent * t.v3.tangent.w
                                            );

                    // The operand order fixes the binormal's direction. Swapping normal and
                    // tangent would mirror every bump along that axis.
                    binormal = Vectorf4d.cross(inormal, itangent).normalize();
                    // The per-pixel basis is combined with the object matrix and then the camera
                    // basis. This puts the bumped normal in the same space as the interpolated
                    // normals of the non-bump branch.
                    tangentSpaceTfm = Matrixf4d.fromBase(
                                                            itangent,
                                                            binormal,
                                                            inormal
                                                        ) * objTfm * camera.BasisMx;
                    Vectorf4d vf;
                    vf = bump.read(ru.texel);
                    // The map's y component is inverted before the transform. Without it, relief
                    // along the binormal direction comes out reversed.
                    vf.y = -vf.y;
                    ru.normal = Vectorf4d.normalize(tangentSpaceTfm * vf);
                }

                bump.endRead();
            }
            else
            {
                foreach (RasterUnit ru in raster)
                {
                    ru.normal = interpolateNormal(t, ru);
                }
            }

            if (prop["cubemap"].HasPresentValue)
            {
                cube = (CubeMap)prop["cubemap"].Value;
                cube.beginRead();
                foreach (RasterUnit ru in raster)
                {
                    // The cube map is sampled with the vector from the point to the camera,
                    // reflected about the final normal. This pass must run after the normal pass
                    // so bumped normals also distort the reflection.
                    ru.specular = cube.read(
                                                Vectorf4d.reflection((camera.Position - ru.point), ru.normal)
                                            );
                }

                cube.endRead();
            }
            else
            {
                foreach (RasterUnit ru in raster)
                {
                    ru.specular = baseMaterial.Specular;
                }
            }

            // This loop needs the diffuse, alpha, normal and specular values that the four passes
            // above wrote into every raster unit.
            foreach (RasterUnit ru in raster)
            {
                baseMaterial.Diffuse = ru.diffuse;
                baseMaterial.Specular = ru.specular;
                viewer = Vectorf4d.normalize(camera.Position - ru.point);
                finalColor = light.illuminate(baseMaterial, ru.normal, viewer, ru.point);
                // The per-pixel alpha replaces the alpha of the lit color before the value is
                // pushed into the z-buffer.
                zBuff.push(ru.point, ARGB.setAlpha(finalColor, ru.alpha));
            }
        }
    }
}
