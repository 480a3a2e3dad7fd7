using System.Collections.Generic;
using Vectrix3D.VxLib.Light;

namespace Vectrix3D.VxLib
{
    class FlatShader : ShaderBase
    {
        private uint finalColor;

        public FlatShader(ZBuffer zBuff, LightSource light, Camera camera)
            : base(zBuff, light, camera)
        {
        }

        public override void shadeTriangle(Triangle t, ShapePropertyBag prop, Matrixf4d tfm)
        {
            // extract material
            Material m = ((Material)prop["material"].Value).clone();
            m.Diffuse = Blend.blend3ARGB(t.v1.color, t.v2.color, t.v3.color);
            finalColor = ARGB.setAlpha(light.illuminate(m, t.getNormal(), t.getCentrePoint()), m.Alpha);
            List < RasterUnit > rast = createRaster(t);
            foreach (RasterUnit rs in rast)
                zBuff.push( rs.point, finalColor );
        }

        public override void shadeSegment(Segment s)
        {
            float dx = s.v2.x - s.v1.x;
            float dy = s.v2.y - s.v1.y;
            float dz = s.v2.z - s.v1.z;

            if (Mathf.Sqrt(dx * dx + dy * dy + dz * dz) < 1)
                return;

            // bresham types algorithm, simple blend form
            // color is flat
            float ax = Mathf.Abs(dx), ay = Mathf.Abs(dy), az = Mathf.Abs(dz);
            int rU, rM;
            float p, rX, tz, uz;
            uint fc = Blend.blendARGB(s.v1.color, s.v2.color);
            if (ax > ay)
            {
                rX = ay / ax * Mathf.Sign(dy);
                p = s.v1.y - rX;
                uz = az / ax * Mathf.Sign(dz);
                tz = s.v1.z - uz;
                rU = Mathf.Signi(dx);
                rM = (int)s.v2.x + rU;
                for (int u = (int)s.v1.x; u != rM; u += rU)
                    zBuff.push(u, (int)(p += rX), (int)(tz += uz), fc);
            }
            else
            {
                rX = ax / ay * Mathf.Sign(dx);
                p = s.v1.x - rX;
                uz = az / ay * Mathf.Sign(dz);
                tz = s.v1.z - uz;
                rU = Mathf.Signi(dy);
                rM = (int)s.v2.y + rU;
                for (int u = (int)s.v1.y; u != rM; u += rU)
                    zBuff.push((int)(p += rX), u, (int)(tz += uz), fc);
            }
        }
    }
}
