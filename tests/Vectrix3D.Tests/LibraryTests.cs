/*
 * Checks the library helpers one at a time. The symbol assembler cuts glyphs from a grid image, a
 * morph steps vertex positions toward a target shape, and the map registry caches and converts
 * bitmaps. QuickMap clones copy pixels, and Dispose frees only bitmaps a map made itself. Colour
 * blending and ARGB packing are checked with small worked numbers, and the general Matrix with
 * shape checks.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Vectrix3D.VxLib;
using Vectrix3D.VxLib.Bitmapping;
using Xunit;

namespace Vectrix3D.Tests
{
    public class LibraryTests
    {
        [Fact]
        public void SymbolAssemblerLaysOutTheTextsSymbolsFromTheGrid()
        {
            // 10 x 8 cells of 4 x 4 pixels with one-pixel borders
            Bitmap grid = new Bitmap(51, 41);
            // The 51 x 41 image is 10 x 8 cells of 5 pixels each, plus one closing border pixel.
            // The first cell of the first row is A, the next is B, and the first cell of the
            // second row is K, since each row holds ten symbols.
            using (Graphics g = Graphics.FromImage(grid))
            {
                g.Clear(Color.White);
                g.FillRectangle(Brushes.Red, 1, 1, 4, 4);   // A
                g.FillRectangle(Brushes.Lime, 6, 1, 4, 4);  // B
                g.FillRectangle(Brushes.Blue, 1, 6, 4, 4);  // K
            }

            // Each symbol takes up 4 pixels with its border cut off, so three letters give a 12 x
            // 4 image.
            Bitmap text = SymbolAssembler.assemble("BAK", grid);

            Assert.Equal(new Size(12, 4), text.Size);
            // x = 1 lies in the first glyph (B), x = 6 in the second (A) and x = 10 in the third
            // (K).
            Assert.Equal(Color.Lime.ToArgb(), text.GetPixel(1, 2).ToArgb());
            Assert.Equal(Color.Red.ToArgb(), text.GetPixel(6, 2).ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), text.GetPixel(10, 1).ToArgb());
            // A character not in the grid throws, and so does empty text.
            Assert.Throws<Exception>(() => SymbolAssembler.assemble("#", grid));
            Assert.Throws<Exception>(() => SymbolAssembler.assemble("", grid));
        }

        [Fact]
        public void MorphReachesTheTargetInTheGivenSteps()
        {
            // The cube's first vertex x moves from -5 toward -15 in four steps of -2.5, so one
            // step gives -7.5.
            VxMorph morph = new VxMorph(new SimpleCubeShape(10), new SimpleCubeShape(30), 4);
            Assert.True(morph.isMorphing);
            morph.morph();
            Assert.Equal(-7.5f, morph.Vertices[0].x, 4);
            for (int i = 0; i < 3; i++)
                morph.morph();
            Assert.Equal(-15f, morph.Vertices[0].x, 4);
            Assert.Equal(15f, morph.Vertices[6].z, 4);
            // The fifth call comes after the target is reached and leaves the morph finished.
            morph.morph();
            Assert.False(morph.isMorphing);

            // A cube paired with a 2D box gives a morph that is not running from the start.
            Assert.False(new VxMorph(new SimpleCubeShape(10), new SimpleBox2dShape(10), 4).isMorphing);
        }

        [Fact]
        public void MapRegistryLoadsAFileOnceAsA24BitBitmap()
        {
            string file = Path.Combine(Path.GetTempPath(), "vectrix3d-map.png");
            // Saves the checker as a PNG, so the registry has to convert the file it loads to
            // 24-bit.
            Draw.checker(Color.Red, Color.Blue).Save(file, ImageFormat.Png);

            Bitmap map = MapRegistry.register(file);

            Assert.Equal(PixelFormat.Format24bppRgb, map.PixelFormat);
            // At pixel (5, 0), 5 / 4 + 0 / 4 = 1 is odd, so the checker gives the second colour,
            // blue.
            Assert.Equal(Color.Blue.ToArgb(), map.GetPixel(5, 0).ToArgb());
            // Registering the same path a second time returns the cached instance.
            Assert.Same(map, MapRegistry.register(file));
            Assert.Equal(PixelFormat.Format24bppRgb, MapRegistry.register(Draw.checker(Color.Red, Color.Blue)).PixelFormat);
        }

        [Fact]
        public void AQuickMapsCloneCopiesTheBitmapAndDisposeFreesOnlyWhatTheMapOwns()
        {
            Bitmap bmp = new Bitmap(4, 4, PixelFormat.Format24bppRgb);
            // The map wraps the caller's bitmap. Dispose must leave that bitmap alone, which is
            // why bmp.Width can still be read afterwards.
            QuickMap24 map = new QuickMap24(ref bmp);
            QuickMap24 copy = map.clone();
            copy.lockBits();
            copy.setPixelU(1, 1, ARGB.fromColor(Color.Red));
            copy.unlockBits();
            Assert.Equal(Color.Red.ToArgb(), copy.InnerBitmap.GetPixel(1, 1).ToArgb());
            // The clone was drawn on, yet the source bitmap stays black, so the clone holds its
            // own pixel copy.
            Assert.Equal(Color.Black.ToArgb(), bmp.GetPixel(1, 1).ToArgb());
            copy.Dispose();
            map.Dispose();
            Assert.Equal(4, bmp.Width);

            QuickMap8 grey = new QuickMap8(4, 4);
            QuickMap8 grey2 = grey.clone();
            grey2.InnerBitmap.SetPixel(2, 2, Color.White);
            Assert.Equal(Color.Black.ToArgb(), grey.InnerBitmap.GetPixel(2, 2).ToArgb());
            grey2.Dispose();
            Bitmap own = grey.InnerBitmap;
            Assert.Equal(4, own.Width);
            // The 8-bit map made this bitmap itself, so Dispose frees it. A disposed
            // System.Drawing bitmap throws ArgumentException when its Width is read.
            grey.Dispose();
            Assert.Throws<ArgumentException>(() => own.Width);
        }

        [Fact]
        public void BlendMovesEachChannelTowardTheOtherColour()
        {
            uint white = ARGB.fromColor(Color.White), black = ARGB.fromColor(Color.Black);
            // Moving white a quarter of the way toward black gives 255 * 0.75 = 191.25, stored as
            // 191. From black toward white the result is 63.75, stored as 63.
            Assert.Equal(191, ARGB.getRed(Blend.blendRGB(white, black, 0.25f)));
            Assert.Equal(63, ARGB.getGreen(Blend.blendRGB(black, white, 0.25f)));
            Assert.Equal(black, Blend.blendRGB(black, white, 0f));
            // The average of 255, 255, 0 and 0 is 127.5, which gives 127.
            Assert.Equal(127, ARGB.getBlue(Blend.blendRGB(new[] { white, white, black, black })));
            Assert.Equal(127, ARGB.getAlpha(Blend.blendARGB(white, ARGB.setAlpha(white, (byte)0), 0.5f)));
            // Invert keeps alpha and replaces each channel with 255 minus it: 0 becomes 255, 255
            // becomes 0 and 100 becomes 155.
            Assert.Equal(ARGB.fromBytes(9, 255, 0, 155), ARGB.invert(ARGB.fromBytes(9, 0, 255, 100)));
            Assert.Equal(Color.FromArgb(1, 2, 3).ToArgb(), ARGB.toColor(ARGB.fromBytes(255, 1, 2, 3)).ToArgb());
        }

        [Fact]
        public void GeneralMatricesMultiplyAndAddOnlyWhenTheirShapesFit()
        {
            Matrix a = new Matrix(2, 3), b = new Matrix(3, 1);
            for (int i = 0; i < 6; i++) a[i / 3, i % 3] = i + 1;
            b[0, 0] = 1; b[1, 0] = 0; b[2, 0] = -1;

            // a is [[1,2,3],[4,5,6]] and b is (1, 0, -1), so each row gives its first entry minus
            // its third: 1 - 3 = -2 and 4 - 6 = -2.
            Matrix product = a * b;
            Assert.Equal(2, product.Rows);
            Assert.Equal(-2f, product[0, 0]);
            Assert.Equal(-2f, product[1, 0]);
            Assert.Equal(12f, (a + a)[1, 2]);
            // b * a pairs a 3x1 with a 2x3 matrix, whose inner sizes 1 and 2 differ, so it throws.
            // Adding a 2x3 to a 3x1 throws as well, and so does a matrix with zero rows.
            Assert.Throws<Exception>(() => b * a * b);
            Assert.Throws<Exception>(() => a + b);
            Assert.Throws<Exception>(() => new Matrix(0, 2));
        }
    }
}
