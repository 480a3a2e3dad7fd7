/*
 * Keeps one AlphaBuffer per pixel that collects coloured fragments with their depths; reading a
 * pixel blends them, with depth fog when enabled. Renderers reset it to a colour or texture, push
 * fragments, then export it to a bitmap with y flipped.
 */
using Vectrix3D.VxLib.Bitmapping;
using System.Drawing;

namespace Vectrix3D.VxLib {
    public class ZBuffer {
        public readonly int XRES, YRES, ZNEAR, ZFAR;

        private AlphaBuffer[,] colorMap;

        private bool fog = false;

        public ZBuffer(int xRes, int yRes, int zNear, int zFar)
        {
            XRES = xRes;
            YRES = yRes;
            ZNEAR = zNear;
            ZFAR = zFar;

            colorMap = new AlphaBuffer[XRES, YRES];
            reset();
        }

        public bool DepthFogEnabled {
            set { fog = value; }
            get { return fog; }
        }

        public uint this[int x, int y] {
            get {
                return colorMap[x, y].popBlend(fog);
            }
        }

        public void push(Pointf4d p, uint col)
        {
            // Coordinates are truncated toward zero and must fall inside XRES by YRES, or the
            // array access throws.
            push((int)p.x, (int)p.y, (int)p.z, col);
        }

        public void push(int x, int y, int d, uint col)
        {
            colorMap[x, y].push(col, d);
        }

        private void reset()
        {
            reset(ARGB.fromColor(Color.Black));
        }

        public void reset(uint col)
        {
            for (int x = 0; x < XRES; x++)
                for (int y = 0; y < YRES; y++)
                    colorMap[x, y] = new AlphaBuffer(col, ZFAR);
        }

        public void reset(DiffuseMap tex)
        {
            float ixres = 1f / XRES, iyres = 1f / YRES;
            tex.beginRead();
            for (int x = 0; x < XRES; x++)
                for (int y = 0; y < YRES; y++)
                    colorMap[x, y] = new AlphaBuffer(ARGB.setAlpha(tex.read(1-x * ixres, y*iyres), 255), ZFAR);
            tex.endRead();
        }

        public void export(QuickMap24 qmp)
        {
            export(qmp, false);
        }

        public void export(QuickMap24 qmp, bool interlace)
        {
            qmp.lockBits();
            // Interlacing copies only even buffer rows, leaving the other bitmap rows as they
            // were.
            int interlaceStep = interlace ? 2 : 1;
            for (int x = 0; x < XRES; x++)
                for (int y = 0; y < YRES; y += interlaceStep)
                    qmp.setPixelU(x, YRES-y-1, this[x, y]);
            qmp.unlockBits();
        }
    }
}
