/*
 * Renders the demo scene into a bitmap the way the main window does, then checks pixels. Draw
 * samples the centre pixel, sums whole images and makes 16 x 16 checker textures for the other
 * test classes. The tests cover the shading modes and per-shape overrides, alpha and depth fog,
 * the z-buffer's depth and blending rules, and background colour and texture.
 */
using System.Drawing;
using System.Drawing.Imaging;
using Vectrix3D.VxLib;
using Vectrix3D.VxLib.Bitmapping;
using Xunit;

namespace Vectrix3D.Tests
{
    internal static class Draw
    {
        /// <summary>Renders the scene the way the main window does and returns the pixel on the line of sight.</summary>
        internal static Color centre(Scene scene, PxRenderer.ShadingType shading = PxRenderer.ShadingType.Gouraud, bool fog = false)
        {
            // Samples a pixel near the middle of the 404 x 330 frame that image renders.
            return image(scene, shading, fog).GetPixel(202, 164);
        }

        internal static Bitmap image(Scene scene, PxRenderer.ShadingType shading = PxRenderer.ShadingType.Gouraud, bool fog = false)
        {
            Bitmap bmp = new Bitmap(404, 330, PixelFormat.Format24bppRgb);
            // Wraps the new bitmap, so the renderer draws straight into the bitmap that image
            // returns.
            PxRenderer renderer = new PxRenderer(new QuickMap24(ref bmp), null);
            renderer.DefaultShader = shading;
            renderer.DepthFogEnabled = fog;
            // Tracking runs before rendering so that the camera follows the selected item before
            // the frame is drawn.
            scene.track();
            renderer.renderScene(scene);
            return bmp;
        }

        internal static long sum(Bitmap bmp)
        {
            long total = 0;
            for (int x = 0; x < bmp.Width; x++)
                for (int y = 0; y < bmp.Height; y++)
                {
                    Color c = bmp.GetPixel(x, y);
                    total += c.R + c.G + c.B;
                }
            return total;
        }

        internal static Bitmap checker(Color a, Color b)
        {
            Bitmap bmp = new Bitmap(16, 16);
            // Squares of 4 x 4 pixels alternate: colour a where x / 4 + y / 4 is even, colour b
            // where it is odd.
            for (int x = 0; x < 16; x++)
                for (int y = 0; y < 16; y++)
                    bmp.SetPixel(x, y, (x / 4 + y / 4) % 2 == 0 ? a : b);
            return bmp;
        }
    }

    public class RenderTests
    {
        [Fact]
        public void EachShadingMethodDrawsDifferentlyAndAShapeOverridesTheDefault()
        {
            Hello3dWorld scene = new Hello3dWorld();
            int wire = WindowTests.count(Draw.image(scene, PxRenderer.ShadingType.Wireframe), Color.RoyalBlue);
            int filled = WindowTests.count(Draw.image(scene, PxRenderer.ShadingType.Gouraud), Color.RoyalBlue);
            // Wireframe draws only edges, so fewer than three quarters as many RoyalBlue pixels as
            // the filled image must appear.
            Assert.True(wire < filled * 3 / 4, wire + " " + filled);
            Color flat = Draw.centre(scene, PxRenderer.ShadingType.Flat);
            Color gouraud = Draw.centre(scene, PxRenderer.ShadingType.Gouraud);
            Color phong = Draw.centre(scene, PxRenderer.ShadingType.Phong);
            Assert.NotEqual(flat, gouraud);
            Assert.NotEqual(gouraud, phong);
            Assert.True(flat.B > flat.R && gouraud.B > gouraud.R && phong.B > phong.R);

            // A shading set on the shape overrides the renderer's default. Setting it back to
            // Inherit restores the default's look.
            scene.Items[0].Shading = PxRenderer.ShadingType.Wireframe;
            Assert.Equal(wire, WindowTests.count(Draw.image(scene, PxRenderer.ShadingType.Gouraud), Color.RoyalBlue));
            scene.Items[0].Shading = PxRenderer.ShadingType.Inherit;
            Assert.Equal(gouraud, Draw.centre(scene, PxRenderer.ShadingType.Gouraud));
        }

        [Fact]
        public void AlphaLetsWhatIsBehindShowThroughAndDepthCueFadesTowardTheBackground()
        {
            Hello3dWorld scene = new Hello3dWorld();
            // Hiding the axis set leaves only the shape and the background behind the centre
            // pixel.
            scene.DisplayAxisSet = ShapeProperty.Visibility.Invisible;
            scene.BackgroundColorC = Color.Red;
            Color opaque = Draw.centre(scene);

            Material half = new Material(Color.RoyalBlue);
            half.Alpha = 128;
            scene.Items[0].properties["material"].Value = half;
            Color seeThrough = Draw.centre(scene);
            // At alpha 128 the red background shows through, raising red by more than 60.
            Assert.True(seeThrough.R > opaque.R + 60, seeThrough + " " + opaque);

            scene.Items[0].properties["material"].Value = new Material(Color.RoyalBlue);
            // Moving the camera far away makes depth fog pull the centre colour toward the red
            // background.
            scene.camera.Position = new Pointf4d(600, 600, 1500);
            Color far = Draw.centre(scene);
            Color fogged = Draw.centre(scene, PxRenderer.ShadingType.Gouraud, true);
            Assert.True(fogged.R > far.R + 60, fogged + " " + far);
        }

        [Fact]
        public void ZBufferKeepsTheNearestOpaqueColourAndBlendsTransparentOnes()
        {
            uint red = ARGB.fromColor(Color.Red), blue = ARGB.fromColor(Color.Blue);
            // The buffer is 2 x 1 pixels with depth from -1 to -2000. Values closer to zero are
            // nearer the viewer.
            ZBuffer z = new ZBuffer(2, 1, -1, -2000);
            z.reset(0xFF000000);
            z.push(0, 0, -100, red);
            // -500 lies behind -100, so red stays. -50 lies in front of -100, so blue replaces it.
            z.push(0, 0, -500, blue);
            Assert.Equal(red, z[0, 0]);
            z.push(0, 0, -50, blue);
            Assert.Equal(blue, z[0, 0]);
            // Red at alpha 128 over blue gives roughly half of each channel.
            z.push(0, 0, -10, ARGB.setAlpha(red, (byte)128));
            Assert.InRange(ARGB.getRed(z[0, 0]), 126, 129);
            Assert.InRange(ARGB.getBlue(z[0, 0]), 126, 129);
            // A pixel that was never pushed keeps the colour given to reset.
            Assert.Equal(0xFF000000, z[1, 0]);
        }

        [Fact]
        public void BackgroundColourAndTextureFillWhatNothingCovers()
        {
            Hello3dWorld scene = new Hello3dWorld();
            scene.DisplayAxisSet = ShapeProperty.Visibility.Invisible;
            scene.BackgroundColorC = Color.Green;
            // Pixel (5, 5) is in a corner the shape does not cover, so it shows the background.
            Assert.Equal(Color.Green.ToArgb(), Draw.image(scene).GetPixel(5, 5).ToArgb());

            // A diffuse map on the scene itself fills the uncovered area in place of the
            // background colour.
            scene.properties["diffusemap"].Value = new DiffuseMap(MapRegistry.register(Draw.checker(Color.Yellow, Color.Yellow)));
            Assert.Equal(Color.Yellow.ToArgb(), Draw.image(scene).GetPixel(5, 5).ToArgb());
        }
    }
}
