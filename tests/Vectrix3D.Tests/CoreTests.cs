/*
 * Checks the core geometry through its public behaviour. It covers where the demo scene's camera
 * places its target and projects it, that rotations follow the right-hand rule and are undone by
 * the inverse, what fromBase and the offset and scaling getters return, that a cloned shape's
 * triangles refer to the clone's own vertices, and how the frustum clips a triangle at the near
 * plane.
 */
using System;
using Vectrix3D.VxLib;
using Xunit;

namespace Vectrix3D.Tests
{
    public class CoreTests
    {
        [Fact]
        public void CameraPutsWhatItLooksAtInFrontAndOnTheLineOfSight()
        {
            Camera camera = new Hello3dWorld().camera;

            Pointf4d seen = camera.ModelViewMx * Pointf4d.Origo();
            // After the view transform the target must lie in front of the near distance along
            // negative z, and exactly on the line of sight.
            Assert.True(seen.z < -1f);
            Assert.Equal(0f, seen.x, 3);
            Assert.Equal(0f, seen.y, 3);
            Assert.Equal(camera.distanceToObject, -seen.z, 2);

            // After the perspective divide the target must stay centred horizontally, with a
            // positive w.
            Pointf4d projected = (camera.ProjectionMx * seen).perspectiveDivide();
            Assert.True(projected.w > 0f);
            Assert.Equal(0f, projected.x, 3);

            // a point right of the line of sight lands right of the centre
            Pointf4d right = (camera.ProjectionMx * (camera.ModelViewMx * new Pointf4d(200, 0, -200))).perspectiveDivide();
            Assert.True(right.x > 0f);
        }

        [Fact]
        public void RotationIsRightHandedAndInverseUndoesIt()
        {
            // The axis has length 5 to show that it is normalized. A right-handed quarter turn
            // about +z takes the right vector onto +y.
            Vectorf4d y = Matrixf4d.rotation(Const.HALF_PI, new Vectorf4d(0, 0, 5)) * Vectorf4d.Right();
            Assert.Equal(0f, y.x, 5);
            Assert.Equal(1f, y.y, 5);

            Pointf4d turned = Matrixf4d.rotation(Const.PI, Vectorf4d.Up(), new Pointf4d(10, 0, 0)) * Pointf4d.Origo();
            Assert.Equal(20f, turned.x, 4);

            // The chain is scale, then rotate, then translate. Mapping a point through m and then
            // through m.inverse() must give the point back to four decimal places.
            Matrixf4d m = Matrixf4d.scaling(2, 3, 4).rotate(0.7f, new Vectorf4d(1, 2, 3)).translate(5, -6, 7);
            Pointf4d p = new Pointf4d(1, 2, 3);
            Pointf4d back = m.inverse() * (m * p);
            Assert.Equal(p.x, back.x, 4);
            Assert.Equal(p.y, back.y, 4);
            Assert.Equal(p.z, back.z, 4);
            // A zero scale factor makes the matrix singular, so inverse throws.
            Assert.Throws<Exception>(() => Matrixf4d.scaling(1, 0, 1).inverse());
        }

        [Fact]
        public void FromBaseMapsTheAxesOntoTheBaseAndLeavesDirectionsUntranslated()
        {
            // The base maps x onto y, y onto z and z onto x. The translation afterwards must not
            // move a direction vector.
            Matrixf4d m = Matrixf4d.fromBase(new Vectorf4d(0, 1, 0), new Vectorf4d(0, 0, 1), new Vectorf4d(1, 0, 0)).translate(9, 9, 9);
            Vectorf4d x = m * Vectorf4d.Right();
            Assert.Equal(new[] { 0f, 1f, 0f }, new[] { x.x, x.y, x.z });
            Assert.Equal(9f, m.getOffset().x);
            Assert.Equal(2f, Matrixf4d.scaling(2, 3, 4).rotate(1f, Vectorf4d.Up()).getScaling().x, 4);
        }

        [Fact]
        public void CloneTrianglesPointAtTheirOwnVertices()
        {
            Shape shape = new SimpleCubeShape(10);
            Shape copy = shape.clone();

            Assert.Equal(shape.Triangles.Count, copy.Triangles.Count);
            foreach (Triangle t in copy.Triangles)
            {
                Assert.Contains(t.v1, copy.Vertices);
                // Each vertex of the copy must be a new object rather than one shared with the
                // source shape.
                Assert.DoesNotContain(t.v1, shape.Vertices);
            }
            // Changing a copied vertex must leave the source shape's vertex as it was.
            copy.Vertices[0].x = 1000;
            Assert.NotEqual(1000f, shape.Vertices[0].x);
        }

        [Fact]
        public void FrustumClipsATriangleThatCrossesThePlaneNear()
        {
            // The viewspace runs from -1 to -2000. Vertex a, at z = -0.5, lies between the camera
            // and the near plane, while b and c lie beyond it.
            Frustum frustum = new Frustum(new Viewspace(398, 323, -1, -2000), -500);
            Vertex a = new Vertex(0, 0, -0.5f), b = new Vertex(10, 0, -100), c = new Vertex(0, 10, -100);
            ListC<Vertex> vertices = new ListC<Vertex> { a, b, c };
            ListC<Triangle> triangles = new ListC<Triangle> { new Triangle(a, b, c) };

            ListC<Triangle> clipped = frustum.clipTriangles(ref triangles, ref vertices);

            // Cutting one corner off a triangle leaves a four-sided region, which comes back as
            // two triangles.
            Assert.Equal(2, clipped.Count);
            // The lists are passed by ref. The clipped-away vertex a must be gone from the vertex
            // list, and every new vertex must be in it.
            Assert.DoesNotContain(a, vertices);
            foreach (Triangle t in clipped)
                foreach (Vertex v in new[] { t.v1, t.v2, t.v3 })
                {
                    Assert.True(v.z <= -1f + 1e-4f);
                    Assert.Contains(v, vertices);
                }
        }
    }
}
