/*
 * Base class for the renderers. It holds the bitmap, its size, a matrix that moves the origin to
 * the bitmap's centre, and scratch lists that subclasses clear and refill for each shape. Its
 * helpers test facing and draw outlines.
 */
using System.Collections.Generic;
using Vectrix3D.VxLib.Bitmapping;

namespace Vectrix3D.VxLib {
    public abstract class Renderer {
        protected Dictionary<Vertex, Vertex> vertexMap = new Dictionary<Vertex, Vertex>();
        protected ListC<Triangle> triangleList = new ListC<Triangle>();
        protected ListC<Segment> segmentList = new ListC<Segment>();

        protected QuickMap24 quickMap;
        protected Matrixf4d screenTransform;
        protected int SCREEN_HEIGHT, SCREEN_WIDTH;
        protected ListC<Vertex> vertexList;
        protected uint diffuse;

        public Renderer(QuickMap24 quickMap) {
            this.quickMap = quickMap;
            SCREEN_HEIGHT = quickMap.InnerBitmap.Height;
            SCREEN_WIDTH = quickMap.InnerBitmap.Width;
            // The halves are integer divisions: a 641 by 480 bitmap gives a shift of 320 and 240.
            screenTransform = Matrixf4d.translation(SCREEN_WIDTH / 2, SCREEN_HEIGHT / 2, 0);
        }

        public abstract void renderScene(Scene scene);

        protected bool facingViewer(Triangle t)
        {
            // A triangle faces the viewer when its normal has a positive component along Back.
            return Vectorf4d.dot(t.getNormal(), Vectorf4d.Back()) > 0;
        }
        protected void drawSegment(Segment s)
        {
            drawLine(s.v1.x, s.v1.y, s.v2.x, s.v2.y, s.v1.color, s.v2.color);
        }
        protected void drawTriangle(Triangle t)
        {
            drawLine(t.v1.x, t.v1.y, t.v2.x, t.v2.y, t.v1.color, t.v2.color);
            drawLine(t.v2.x, t.v2.y, t.v3.x, t.v3.y, t.v2.color, t.v3.color);
            drawLine(t.v3.x, t.v3.y, t.v1.x, t.v1.y, t.v3.color, t.v1.color);
        }

        private void drawLine(float x1, float y1, float x2, float y2, uint col1, uint col2)
        {
            // Screen y is flipped because bitmap rows count downward; lines one pixel long or
            // shorter are skipped, and equal end colours use a plain line instead of a gradient.
            y1 = SCREEN_HEIGHT - y1;
            y2 = SCREEN_HEIGHT - y2;
            if (Mathf.Sqrt(Mathf.Pow(x2 - x1, 2) + Mathf.Pow(y2 - y1, 2)) > 1)
            {
                if (col1 == col2)
                    quickMap.drawLineU(x1, y1, x2, y2, col1);
                else
                    quickMap.drawGradientLineU(x1, y1, x2, y2, col1, col2);
            }
        }
    }
}
