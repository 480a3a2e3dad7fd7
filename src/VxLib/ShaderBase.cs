/*
 * Shared triangle rasterization for the shaders. createRaster scans the triangle's integer screen
 * bounding box and computes barycentric weights from 2D cross products. It keeps the pixels that
 * fall inside, with depth interpolated linearly and texture coordinates interpolated with
 * perspective correction. The working fields are instance state, overwritten on every call.
 * RasterUnit carries each pixel's position, texel and weights, plus open fields for subclasses to
 * fill.
 */
using System.Collections.Generic;
using Vectrix3D.VxLib.Light;

namespace Vectrix3D.VxLib
{
    public abstract class ShaderBase
    {
        protected ZBuffer zBuff;
        protected LightSource light;
        protected Camera camera;
        /// <summary>
        /// Scratch values reused by createRaster; they hold nothing between calls.
        /// </summary>
        private Pointf2d p;
        private int uMax, vMax, uMin, vMin;
        private Pointf2d uv1, uv2, uv3;
        private float iw1, iw2, iw3;
        private float b1, b2, b3;
        private float rcArea;

        protected ShaderBase(ZBuffer zBuff, LightSource light, Camera camera)
        {
            this.zBuff = zBuff;
            this.light = light;
            this.camera = camera;
        }

        protected List<RasterUnit> createRaster(Triangle t)
        {
            List<RasterUnit> result = new List<RasterUnit>();

            // find box

            p = t.convexMax2d();
            // The box corners are truncated to int.
            uMax = (int)p.x; vMax = (int)p.y;
            p = t.convexMin2d();
            uMin = (int)p.x; vMin = (int)p.y;

            // find weights

            uv1 = t.v1.texel / t.v1.w;
            uv2 = t.v2.texel / t.v2.w;
            uv3 = t.v3.texel / t.v3.w;
            iw1 = 1 / t.v1.w;
            iw2 = 1 / t.v2.w;
            iw3 = 1 / t.v3.w;
            // Each weight divides the cross value with p in place of one vertex by this
            // whole-triangle value. The three weights therefore sum to one and are positive inside
            // for either winding.
            rcArea = 1 / Pointf2d.cross(t.v1, t.v2, t.v3);

            for (int u = uMin; u <= uMax; u++)
            {
                for (int v = vMin; v <= vMax; v++)
                {
                    p = new Pointf2d(u, v);
                    b1 = Pointf2d.cross(t.v2, t.v3, p) * rcArea;
                    b2 = Pointf2d.cross(t.v3, t.v1, p) * rcArea;
                    b3 = Pointf2d.cross(t.v1, t.v2, p) * rcArea;
                    // Edges are included, since weights of exactly 0 or 1 pass the test.
                    if (b1 <= 1 && b1 >= 0 &&
                        b2 <= 1 && b2 >= 0 &&
                        b3 <= 1 && b3 >= 0)
                        result.Add(new RasterUnit(
                            new Pointf4d(p.x, p.y, b1 * t.v1.z + b2 * t.v2.z + b3 * t.v3.z),
                            (b1 * uv1 + b2 * uv2 + b3 * uv3) / (b1 * iw1 + b2 * iw2 + b3 * iw3),
                            b1, b2, b3));
                }
            }

            return result;
        }

        public abstract void shadeSegment(Segment s);

        public abstract void shadeTriangle(Triangle t, ShapePropertyBag prop, Matrixf4d tfm);
    }

    public class RasterUnit
    {
        public readonly Pointf4d point;
        public readonly Pointf2d texel;
        public readonly float b1, b2, b3;
        /// <summary>
        /// The constructor leaves these unset, for shading code to fill in.
        /// </summary>
        public uint diffuse;
        public uint specular;
        public byte alpha;
        public Vectorf4d normal;

        public RasterUnit(Pointf4d point, Pointf2d texel,
            float b1, float b2, float b3)
        {
            this.point = point;
            this.texel = texel;
            this.b1 = b1; this.b2 = b2; this.b3 = b3;
        }
    }
}
