/*
 * Renders a scene tree into a per-pixel depth and alpha buffer, then copies that buffer to the
 * bitmap. renderScene resets the buffer to a background, moves the light by the camera matrices
 * and builds flat, Gouraud and Phong shaders that all write into the same buffer. renderRecurse
 * then takes each shape in turn, followed by its children. For each shape it clones and transforms
 * the vertices, clips them, projects them, drops back faces and hands the rest to the shader named
 * by the merged shading property.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;
using System.Drawing;
using Vectrix3D.VxLib.Bitmapping;
using Vectrix3D.VxLib.Light;
using Vectrix3D.VxLib.Util;
using System.ComponentModel;

namespace Vectrix3D.VxLib {
    public class PxRenderer : Renderer {
        /// <summary>
        /// RendererDefault is replaced by DefaultShader before shading; Inherit, or any value with
        /// no case in renderRecurse's switch, draws nothing for that shape.
        /// </summary>
        public enum ShadingType {
            Wireframe, Flat, Gouraud, Phong, RendererDefault, Inherit
        };

        private ZBuffer zBuff;
        private FlatShader fs;
        private GouraudShader gs;
        private PhongShader ps;
        private TextBox log;
        private ShadingType defShade = ShadingType.Gouraud;
        /// <summary>
        /// Reset once per frame, then started and stopped around a stage for every visible shape,
        /// so each result sums that stage over the whole tree.
        /// </summary>
        StopWatch
            tmrTransform = new StopWatch(),
            tmrCull = new StopWatch(),
            tmrPProj = new StopWatch(),
            tmrBuff = new StopWatch(),
            tmrClip = new StopWatch(),
            tmrRast = new StopWatch();

        public PxRenderer(QuickMap24 quickMap, TextBox outputDevice) : base(quickMap) {
            log = outputDevice;
            // The base constructor has already run, so SCREEN_WIDTH and SCREEN_HEIGHT hold the
            // bitmap's size; depths run from -1 near to -2000 far, and every pixel starts at the
            // far value.
            zBuff = new ZBuffer(SCREEN_WIDTH, SCREEN_HEIGHT, -1, -2000);
        }

        [Browsable(false)]
        public ShadingType DefaultShader { get { return defShade; } set { defShade = value; } }

        [DisplayName("Depth cue"), DefaultValue(false)]
        public bool DepthFogEnabled {
            set {
                zBuff.DepthFogEnabled = value;
            }
            get {
                return zBuff.DepthFogEnabled;
            }
        }

        [DisplayName("Alpha buffering"), ReadOnly(true)]
        public bool AlphaBufferingEnabled {
            set { }
            get { return true; }
        }

        public override void renderScene(Scene scene)
        {
            tmrTransform.reset();
            tmrCull.reset();
            tmrPProj.reset();
            tmrBuff.reset();
            tmrClip.reset();
            tmrRast.reset();

            quickMap.Graphics.Clear(scene.BackgroundColorC);

            // If the scene has a diffusemap property, the background is filled from that texture;
            // otherwise every pixel starts as the flat background colour.
            if(scene.properties["diffusemap"].HasPresentValue)
                zBuff.reset((DiffuseMap)scene.properties["diffusemap"].Value);
            else
                zBuff.reset(scene.BackgroundColorU);

            Matrixf4d modelview = scene.camera.ModelViewMx;
            Matrixf4d pcv = screenTransform * scene.camera.ProjectionMx;
            // The light is moved by the camera's combined screen, projection and modelview matrix
            // before the shaders take it, so lighting uses the same camera matrices the vertices
            // pass through.
            LightSource light = scene.LightSource.cloneTransform(pcv * modelview);
            fs = new FlatShader(zBuff, light, scene.camera);
            gs = new GouraudShader(zBuff, light, scene.camera);
            ps = new PhongShader(zBuff, light, scene.camera);

            scene.preRender();
            renderRecurse(scene,
                modelview,
                pcv,
                light,
                scene.camera.Frustum,
                new ShapePropertyBag(null, null));

            tmrBuff.start();
            zBuff.export(quickMap, false);
            tmrBuff.stop();

            if (log != null) {
                log.Text += string.Format("[transform: {0} s]{1}", tmrTransform.result(),
                    "\r\n");
                log.Text += string.Format("[clipping: {0} s]{1}", tmrClip.result(),
                    "\r\n");
                log.Text += string.Format("[perspective: {0} s]{1}", tmrPProj.result(),
                    "\r\n");
                log.Text += string.Format("[culling: {0} s]{1}", tmrCull.result(),
                    "\r\n");
                log.Text += string.Format("[rasterize: {0} s]{1}", tmrRast.result(),
                    "\r\n");
            }

        }

        private void renderRecurse(Shape shape, Matrixf4d transform, Matrixf4d pcv, LightSource light, Frustum frustum,
            ShapePropertyBag prop)
        {
            // These lists are scratch space shared by every call; a shape finishes drawing before
            // its children recurse and clear them, so nothing of the parent is needed afterwards.
            vertexMap.Clear();
            segmentList.Clear();
            triangleList.Clear();

            // Children receive this accumulated product, so a shape's vertices are placed by the
            // modelview times every ancestor's transform and its own.
            transform *= shape.Transform;

            prop = ShapePropertyBag.merge(prop, shape.properties);

            if ((ShapeProperty.Visibility)prop["visibility"].Value ==
                ShapeProperty.Visibility.Visible) {
                tmrTransform.start();

                diffuse = ((Material)prop["material"].Value).Diffuse;

                // Clones keep the shape's own vertices untransformed, and the source-to-clone map
                // lets cloneRemap point each copied triangle and segment at the clones; a vertex
                // listed twice would make Dictionary.Add throw.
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
                foreach (Segment ss in shape.Segments)
                    segmentList.Add(ss.cloneRemap(vertexMap));

                vertexList = new ListC<Vertex>(vertexMap);

                tmrTransform.stop();

                tmrClip.start();
                // Clipping runs in view space, before the projection below, and vertexList is
                // passed by reference so clipping can change the list that gets projected.
                triangleList = frustum.clipTriangles(ref triangleList, ref vertexList);
                segmentList = frustum.clipSegments(ref segmentList, ref vertexList);
                tmrClip.stop();

                tmrPProj.start();
                vertexList.ForEach(v => {
                    v.applyTransform(pcv).perspectiveDivide();
                });
                tmrPProj.stop();

                tmrCull.start();
                // Removing shifts later triangles down, so i-- revisits the same index: if
                // triangle 2 faces away it is removed, old triangle 3 becomes 2, and i goes 2, 1,
                // then 2 again.
                for (int i = 0; i < triangleList.Count; i++)
                    if (!facingViewer(triangleList[i]))
                        triangleList.Remove(triangleList[i--]);
                tmrCull.stop();

                tmrRast.start();
                ShadingType shader = (ShadingType)prop["shading"].Value;
                if (shader == ShadingType.RendererDefault)
                    shader = defShade;
                switch (shader) {
                    case ShadingType.Wireframe:
                        foreach (Triangle t in triangleList) {
                            gs.shadeSegment(new Segment(t.v1, t.v2));
                            gs.shadeSegment(new Segment(t.v2, t.v3));
                            gs.shadeSegment(new Segment(t.v3, t.v1));
                        }
                        segmentList.ForEach(s => {
                            gs.shadeSegment(s);
                        });
                        break;
                    case ShadingType.Flat:
                        triangleList.ForEach(t => fs.shadeTriangle(t, prop, null));
                        segmentList.ForEach(s => {
                            fs.shadeSegment(s);
                        });
                        break;
                    case ShadingType.Gouraud:
                        // Cloned because its Diffuse is overwritten with each vertex's colour
                        // before lighting, which would otherwise change the shape's shared
                        // material.
                        Material m = ((Material)prop["material"].Value).clone();

                        setNormals();

                        foreach (Vertex v in vertexList) {
                            // A vertex with no usable normal keeps its unlit colour; a lit vertex
                            // takes the light's result with its alpha replaced by the material's.
                            if (v.normal.length() > 0) {
                                m.Diffuse = v.color;
                                v.color = ARGB.setAlpha(light.illuminate(m, v.normal, v), m.Alpha);
                            }
                        }
                        triangleList.ForEach(t => gs.shadeTriangle(t, prop, null));
                        segmentList.ForEach(s => {
                            gs.shadeSegment(s);
                        });
                        break;
                    case ShadingType.Phong:
                        // Tangents are made perpendicular to the vertex normals, so the normals
                        // must be set first.
                        setNormals();
                        setTangents();

                        triangleList.ForEach(t => ps.shadeTriangle(t, prop, transform));
                        segmentList.ForEach(s => {
                            ps.shadeSegment(s);
                        });
                        break;

                }
                tmrRast.stop();
            }

            foreach (Shape subshape in shape)
                renderRecurse(subshape, transform, pcv, light, frustum, prop);
        }

        /// <summary>
        /// For each vertex, adds the normals of every remaining triangle that contains it, skipping
        /// zero-length ones from degenerate triangles, and normalises the sum; only triangles that
        /// survived clipping and culling contribute.
        /// </summary>
        private void setNormals()
        {
            foreach (Vertex v in vertexList) {
                Vectorf4d normalSum = Vectorf4d.ZeroVector();
                foreach (Triangle t in triangleList)
                    if (t.has(v)) {
                        Vectorf4d tempNorm = t.getNormal();
                        if (tempNorm.length() > 0)
                            normalSum += tempNorm;
                    }
                v.normal = normalSum.normalize();
            }
        }

        private void setTangents()
        {
            // Only triangles whose three vertices all carry texels give a texture direction;
            // vertices of the others keep whatever tangent they had.
            List<Triangle> texTris = triangleList.FindAll(
                delegate(Triangle t) {
                    return t.v1.hasTexel && t.v2.hasTexel && t.v3.hasTexel;
                });

            foreach (Triangle t in texTris) {
                Vectorf4d[] QP = new Vectorf4d[2];
                QP[0] = t.v2 - t.v1;
                QP[1] = t.v3 - t.v1;
                float[] x = new float[2], y = new float[2];
                x[0] = t.v2.texel.x - t.v1.texel.x;
                x[1] = t.v3.texel.x - t.v1.texel.x;
                y[0] = t.v2.texel.y - t.v1.texel.y;
                y[1] = t.v3.texel.y - t.v1.texel.y;
                // det measures the texel-space area of the two edges; texels (0,0), (1,0), (0,1)
                // give x = [1,0], y = [0,1] and det = 1*1 - 0*0 = 1.
                float det = x[0] * y[1] - x[1] * y[0];
                if (det == 0) {
                    // collinear texels give no texture direction: the two edges stand in for it
                    x[0] = y[1] = det = 1;
                    x[1] = y[0] = 0;
                }
                float rcDet = 1f / det;
                // s and tt solve the two edge equations for the directions in which texel x and y
                // grow; with the texels above, s is the first edge and tt the second.
                Vectorf4d s = new Vectorf4d(
                    rcDet * (y[1] * QP[0].x - y[0] * QP[1].x),
                    rcDet * (y[1] * QP[0].y - y[0] * QP[1].y),
                    rcDet * (y[1] * QP[0].z - y[0] * QP[1].z)
                    );
                Vectorf4d tt = new Vectorf4d(
                    rcDet * (x[0] * QP[1].x - x[1] * QP[0].x),
                    rcDet * (x[0] * QP[1].y - x[1] * QP[0].y),
                    rcDet * (x[0] * QP[1].z - x[1] * QP[0].z)
                    );
                setVertexTangent(t.v1, s, tt);
                setVertexTangent(t.v2, s, tt);
                setVertexTangent(t.v3, s, tt);
            }
        }

        private void setVertexTangent(Vertex v, Vectorf4d s, Vectorf4d t)
        {
            // Only the first textured triangle that reaches a vertex sets its tangent; later ones
            // are ignored, not averaged.
            if (v.tangent == null) {
                // Subtracting the part along the normal leaves a tangent perpendicular to it.
                v.tangent = s - v.normal * Vectorf4d.dot(v.normal, s);
                v.tangent.normalize();
                // w holds the handedness: -1 when normal cross s points away from tt, so that a
                // mirrored texture mapping can be told apart.
                v.tangent.w = Vectorf4d.dot(Vectorf4d.cross(v.normal, s), t) < 0 ? -1 : 1;
                if (v.w < 0) Console.WriteLine("w < 0");
            }
        }
    }
}
