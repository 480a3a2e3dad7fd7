/*
 * Exercises scene, light and mesh settings through the library alone, with no window open. Each
 * test builds its own Hello3dWorld or shape, changes one setting, and then reads the effect back
 * in one of three ways: projected coordinates, the blue channel of the pixel that Draw.centre
 * returns, or vertex, triangle and segment counts.
 */
using System.Drawing;
using Vectrix3D.VxLib;
using Vectrix3D.VxLib.Light;
using Xunit;

namespace Vectrix3D.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void FocalLengthAndClipPlanesChangeWhatTheCameraSees()
        {
            Hello3dWorld scene = new Hello3dWorld();
            Camera camera = scene.camera;
            // The point is moved into eye space once and then projected under two focal lengths.
            // The projected x doubles at -1000 only if the starting focal length is -500, which is
            // the value set back afterwards.
            Pointf4d side = camera.ModelViewMx * new Pointf4d(50, 0, -50);
            float x = (camera.ProjectionMx * side).perspectiveDivide().x;
            camera.FocalLength = -1000;
            Assert.Equal(2 * x, (camera.ProjectionMx * side).perspectiveDivide().x, 2);
            camera.FocalLength = -500;

            Assert.True(Draw.centre(scene).B > 60);
            // With the axes hidden, the centre pixel turns plain black once the far plane at -400
            // clips away what was drawn there. The near plane at -600 has the same effect.
            camera.FarPlane = -400;
            scene.DisplayAxisSet = ShapeProperty.Visibility.Invisible;
            Assert.Equal(Color.Black.ToArgb(), Draw.centre(scene).ToArgb());
            camera.FarPlane = -2000;
            camera.NearPlane = -600;
            Assert.Equal(Color.Black.ToArgb(), Draw.centre(scene).ToArgb());
        }

        [Fact]
        public void LightIntensityAndHalfLifeDimTheScene()
        {
            Hello3dWorld scene = new Hello3dWorld();
            PhongLight light = (PhongLight)scene.LightSource;
            // The blue channel of the centre pixel serves as the brightness measure for the whole
            // test.
            int lit = Draw.centre(scene).B;
            light.HalfLifeDistance = 100;
            int decayed = Draw.centre(scene).B;
            Assert.True(decayed < lit, decayed + " " + lit);
            light.DecIntensity = 0;
            Assert.Equal(0, Draw.centre(scene).B);
            Assert.Equal(0f, light.DecIntensity);

            // the highlight decays over the same half-life
            PhongLight lamp = new PhongLight(new Pointf4d(0, 0, 1000), ARGB.fromColor(Color.White));
            // Only the third colour is white, so the red read back comes from the highlight alone.
            Material shiny = new Material(Color.Black, Color.Black, Color.White, 1);
            Vectorf4d up = new Vectorf4d(0, 0, 1);
            Assert.True(ARGB.getRed(lamp.illuminate(shiny, up, up, Pointf4d.Origo())) > 200);
            lamp.HalfLifeDistance = 10;
            // A half-life of 10 over the lamp's 1000-unit distance is about 100 halvings, which
            // drives the highlight below 10.
            Assert.True(ARGB.getRed(lamp.illuminate(shiny, up, up, Pointf4d.Origo())) < 10);
        }

        [Fact]
        public void MeshTypeLinesTurnsTheTrianglesIntoSegments()
        {
            QuadShape quad = new QuadShape(100, 2, 3);
            // A 2 × 3 grid of cells has 6 cells, each split into 2 triangles, giving 12.
            Assert.Equal(12, quad.Triangles.Count);
            quad.TesselateType = MeshShape.TriangulateType.Lines;
            Assert.Empty(quad.Triangles);
            // Line mode keeps only the grid edges, with no diagonals. The 3 × 4 vertex lattice has
            // 2·4 + 3·3 = 17 edges over the same 12 vertices.
            Assert.Equal(17, quad.Segments.Count);
            Assert.Equal(12, quad.Vertices.Count);
            quad.TesselateType = MeshShape.TriangulateType.Polygons;
            Assert.Equal(12, quad.Triangles.Count);
        }

        [Fact]
        public void MovingAControlPointReshapesTheBezierPatch()
        {
            Hello3dWorld scene = new Hello3dWorld();
            scene.clearScene();
            BezierPatchShape original = new BezierPatchShape(150, 10);
            // The designer works on the clone, so the original's control points must stay
            // untouched.
            BezierPatchShape patch = (BezierPatchShape)original.clone();
            scene.Items.addItem(patch);
            MeshDesigner designer = scene.MeshDesignTool;
            designer.TargetShape = patch;
            designer.activate();
            scene.preRender();
            Assert.Contains(patch.ControlQuad, designer);

            designer.stepTo(5);
            designer.toggleSelection();
            Assert.Same(patch.ControlQuad.Vertices[5], designer.getSelectedPoints()[0]);
            designer.translate(new Vectorf4d(0, 0, 100));
            scene.preRender();

            // The value 14.0625 is 100 × 9/64, which is (3/8)², the cubic Bernstein weight
            // 3·0.5·0.5² taken in both directions. This matches an interior control point and the
            // middle vertex of an 11 × 11 grid. Corner vertex 0 depends only on a corner control
            // point, so it stays at 0.
            Assert.Equal(14.0625f, patch.Vertices[60].z, 3);
            Assert.Equal(0f, patch.Vertices[0].z, 3);

            // the patch it was cloned from keeps its own control points
            Assert.Equal(0f, original.ControlQuad.Vertices[5].z);
        }
    }
}
