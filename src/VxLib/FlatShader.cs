/*
 * Draws triangles in a single color and line segments by stepping pixel by pixel. For a triangle,
 * the three vertex colors are blended into the material's diffuse, lit once at the centre using
 * the triangle normal, and that one color is pushed to the z-buffer for every pixel
 * ShaderBase.createRaster returns. A segment takes the blend of its two end colors and steps along
 * its longer screen axis.
 */
using System.Collections.Generic;
using Vectrix3D.VxLib.Light;

namespace Vectrix3D.VxLib
{
    class FlatShader : ShaderBase
    {
        /// <summary>
        /// Overwritten on each shadeTriangle call.
        /// </summary>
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
            // Light is evaluated once, at the centre point. The material's alpha then replaces
            // whatever alpha illuminate returned.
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

            // Segments shorter than one unit are skipped.
            if (Mathf.Sqrt(dx * dx + dy * dy + dz * dz) < 1)
                return;

            // bresham types algorithm, simple blend form
            // color is flat
            float ax = Mathf.Abs(dx), ay = Mathf.Abs(dy), az = Mathf.Abs(dz);
            int majorStep, majorEnd;
            float minor, minorStep, z, zStep;
            uint fc = Blend.blendARGB(s.v1.color, s.v2.color);
            // The longer screen axis becomes the major axis; when ax equals ay the y branch is
            // used. minor and z start one step before v1 because the loop adds the step before
            // using them. From (0,0) to (4,2): minorStep is 0.5, so the pixels land at y = 0, 0,
            // 1, 1, 2 for x = 0 to 4.
            if (ax > ay)
            {
                minorStep = ay / ax * Mathf.Sign(dy);
                minor = s.v1.y - minorStep;
                zStep = az / ax * Mathf.Sign(dz);
                z = s.v1.z - zStep;
                majorStep = Mathf.Signi(dx);
                // One step past the end point, so v2 is drawn as well. The != test works for
                // either stepping direction.
                majorEnd = (int)s.v2.x + majorStep;
                for (int major = (int)s.v1.x; major != majorEnd; major += majorStep)
                    zBuff.push(major, (int)(minor += minorStep), (int)(z += zStep), fc);
            }
            else
            {
                minorStep = ax / ay * Mathf.Sign(dx);
                minor = s.v1.x - minorStep;
                zStep = az / ay * Mathf.Sign(dz);
                z = s.v1.z - zStep;
                majorStep = Mathf.Signi(dy);
                majorEnd = (int)s.v2.y + majorStep;
                for (int major = (int)s.v1.y; major != majorEnd; major += majorStep)
                    zBuff.push((int)(minor += minorStep), major, (int)(z += zStep), fc);
            }
        }
    }
}
