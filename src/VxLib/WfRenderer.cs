/*
 * Draws a scene tree as outlines straight onto the bitmap, between lockBits and unlockBits.
 * renderScene paints the background and recurses from the scene root. renderRecurse follows the
 * same per-shape path as the buffered renderer: it clones and transforms the vertices, clips and
 * projects them, then draws the edges of front-facing triangles and all segments with the base
 * class's line helpers.
 */
using Vectrix3D.VxLib.Bitmapping;
using System.ComponentModel;
using System.Drawing;

namespace Vectrix3D.VxLib {
    public class WfRenderer : Renderer {
        private bool renderNormals = false;

        public WfRenderer(QuickMap24 quickMap) : base(quickMap) { }

        [DisplayName("Render normals"), DefaultValue(false)]
        public bool RenderNormals { get { return renderNormals; } set { renderNormals = value; } }

        public override void renderScene(Scene scene)
        {
            // libgdiplus's Clear to black leaves a bitmap that was written through lockBits as it was
            using (Brush background = new SolidBrush(scene.BackgroundColorC))
                quickMap.Graphics.FillRectangle(background, 0, 0, quickMap.InnerBitmap.Width, quickMap.InnerBitmap.Height);
            quickMap.lockBits();

            scene.preRender();

            renderRecurse(scene,
                scene.camera.ModelViewMx,
                screenTransform * scene.camera.ProjectionMx,
                scene.camera.Frustum,
                new ShapePropertyBag(null, null));

            quickMap.unlockBits();
        }

        protected void renderRecurse(Shape shape, Matrixf4d transform, Matrixf4d pcv, Frustum frustum,
            ShapePropertyBag prop)
        {
            // These lists are shared by every call, and each shape finishes drawing before its
            // children clear them.
            vertexMap.Clear();
            triangleList.Clear();
            segmentList.Clear();

            transform *= shape.Transform;

            prop = ShapePropertyBag.merge(prop, shape.properties);

            if ((ShapeProperty.Visibility)prop["visibility"].Value ==
                ShapeProperty.Visibility.Visible)
            {
                diffuse = ((Material)prop["material"].Value).Diffuse;

                foreach (Vertex sv in shape.Vertices) {
                    Vertex dv = sv.clone();
                    dv.applyTransform(transform);
                    if (!dv.hasColor)
                        dv.color = diffuse;
                    vertexMap.Add(sv, dv);
                }
                foreach (Triangle st in shape.Triangles) {
                    triangleList.Add(st.cloneRemap(vertexMap));
                }
                foreach (Segment ss in shape.Segments) segmentList.Add(ss.cloneRemap(vertexMap));

                vertexList = new ListC<Vertex>(vertexMap);

                // Each triangle's normal is added as a yellow segment 10 units long from its
                // centre. This happens before clipping, so the segment is clipped and projected
                // along with the geometry.
                if (RenderNormals) {
                    foreach (Triangle t in triangleList) {
                        Vertex v1 = new Vertex(t.getCentrePoint()), v2 = new Vertex(v1 + t.getNormal() * 10);
                        v1.color = ARGB.fromColor(Color.Yellow);
                        v2.color = ARGB.fromColor(Color.Yellow);
                        vertexList.Add(v1);
                        vertexList.Add(v2);
                        segmentList.Add(new Segment(v1, v2));
                    }
                }

                // Clipping happens in view space, before the projection below.
                triangleList = frustum.clipTriangles(ref triangleList, ref vertexList);
                segmentList = frustum.clipSegments(ref segmentList, ref vertexList);

                vertexList.ForEach(v => {
                    v.applyTransform(pcv).perspectiveDivide();
                });

                // Back faces are skipped at draw time here instead of being removed from the list.
                triangleList.ForEach(t => { if (facingViewer(t)) drawTriangle(t); });

                segmentList.ForEach(s => {
                    drawSegment(s);
                });
            }

            // Children inherit the accumulated transform and merged properties even when this
            // shape is invisible.
            foreach (Shape subshape in shape)
                renderRecurse(subshape, transform, pcv, frustum, prop);
        }
    }
}
