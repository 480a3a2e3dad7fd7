/*
 * Gives pointer-level access to the pixels of a 24-bit RGB bitmap for reading, writing, inverting
 * and drawing lines. initiate wraps the bitmap, rejects other pixel formats and opens a Graphics
 * on it. Every getPixel, setPixel and line call reads through scan0 and bmpData, so lockBits must
 * come first and unlockBits after. invert locks and unlocks on its own, so call it only while the
 * bitmap is unlocked. The line methods step one pixel at a time along the longer axis and move the
 * other coordinate by a fractional increment.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using Vectrix3D.VxLib;

namespace Vectrix3D.VxLib.Bitmapping
{
    public unsafe class QuickMap24 : IDisposable, ITypedCloneable<QuickMap24>
    {
        private Bitmap bmp;
        private BitmapData bmpData;
        private Graphics graphics;
        /// <summary>
        /// Start of the locked pixel rows; null whenever the bitmap is unlocked.
        /// </summary>
        private byte* scan0 = null;
        /// <summary>
        /// Scratch pointer that each pixel method recomputes on every call; it carries no position
        /// between calls.
        /// </summary>
        private byte* b;
        /// <summary>
        /// True only when this instance made the bitmap (the copy constructor), so Dispose frees
        /// only that bitmap; one passed in stays the caller's to dispose.
        /// </summary>
        private bool ownsBmp = false;
        public unsafe QuickMap24(ref Bitmap bmp)
        {
            initiate(bmp);
        }
        public unsafe QuickMap24(QuickMap24 qmp)
        {
            // The clone gives the copy its own bitmap, so editing one never alters the other.
            initiate((Bitmap)qmp.InnerBitmap.Clone());
            ownsBmp = true;
        }
        private void initiate(Bitmap sourceBmp)
        {
            // Every pixel access assumes three bytes per pixel, so only Format24bppRgb is
            // accepted.
            if (!(sourceBmp.PixelFormat == PixelFormat.Format24bppRgb)) throw new Exception("Invalid Bitmap format supplied to QuickMap24");

            bmp = sourceBmp;
            graphics = Graphics.FromImage(bmp);
        }
        public Bitmap InnerBitmap
        {
            get{return bmp;}
        }
        public Graphics Graphics
        {
            get { return graphics; }
        }
        public unsafe void lockBits()
        {
            // Locks the whole image for read and write; Stride is the byte length of a row
            // including padding, which is why addressing uses Stride rather than Width*3.
            bmpData = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadWrite, bmp.PixelFormat);
            scan0 = (byte*)bmpData.Scan0;
        }
        public unsafe void unlockBits()
        {
            // The guard lets unlockBits run when nothing is locked, which Dispose relies on.
            if (bmpData != null)
            {
                bmp.UnlockBits(bmpData);
                bmpData = null;
            }
            scan0 = null;
        }
        public unsafe void setPixelU(int x, int y, uint col)
        {
            // Row y starts at y*Stride and each pixel takes three bytes stored as B, G, R; e.g.
            // x=4, y=2 with stride 12 gives offset 36. There is no bounds check, so x and y must
            // lie inside the locked bitmap.
            b = scan0 + y * bmpData.Stride + x * 3;
            *b = ARGB.getBlue(col);
            *(b + 1) = ARGB.getGreen(col);
            *(b + 2) = ARGB.getRed(col);    
        }
        public unsafe uint getPixelU(int x, int y)
        {
            b = scan0 + y * bmpData.Stride + x * 3;
            // Alpha is always 255 because the format has no alpha byte; red, green and blue come
            // from offsets 2, 1 and 0.
            return ARGB.fromBytes(255, *(b + 2), *(b + 1), *b);
        }
        public unsafe void setPixelC(int x, int y, Color col)
        {
            b = scan0 + y * bmpData.Stride + x * 3;
            *b = col.B;
            *(b + 1) = col.G;
            *(b + 2) = col.R;   
        }
        public unsafe Color getPixelC(int x, int y)
        {
            b = scan0 + y * bmpData.Stride + x * 3;
            return Color.FromArgb(255, *(b + 2), *(b + 1), *b);
        }
        public unsafe void invert()
        {
            lockBits();
            for (int i = 0; i < InnerBitmap.Width; i++)
            {
                for (int j = 0; j < InnerBitmap.Height; j++)
                {
                    // Each channel becomes 255 minus its value, e.g. 200 becomes 55.
                    b = scan0 + j*bmpData.Stride+ i * 3;
                    *b = (byte)(255 - *b);
                    *(b + 1) = (byte)(255 - *(b + 1));
                    *(b + 2) = (byte)(255 - *(b + 2));
                }
            }
            unlockBits();
        }
        /// <summary>
        /// Draws from the truncated start to the truncated end inclusive without clipping, so the
        /// whole line must lie inside the locked bitmap.
        /// </summary>
        public void drawLineU(float x1, float y1, float x2, float y2, uint col)
        {
            float dx = x2 - x1, dy = y2 - y1, absdx = Math.Abs(dx), absdy = Math.Abs(dy);
            float yinc, y;
            int incx, end;
            if (absdx > absdy)
            {
                // yinc is the change in the minor coordinate per major step; y starts one step
                // early because the loop adds yinc before use. E.g. (0,0) to (4,2): yinc=0.5 and y
                // takes 0, 0.5, 1, 1.5, 2, giving rows 0, 0, 1, 1, 2.
                yinc = absdy / absdx * Mathf.Sign(dy);
                y = y1-yinc;
                incx = Mathf.Signi(dx);
                // end is one past the last coordinate in the step direction, so x2 itself is drawn
                // and the != test works whichever way the line runs.
                end = (int)x2+incx;
                for (int x = (int)x1; x != end; x += incx) setPixelU(x,(int)(y+=yinc), col);
            }
            else
            {
                // Steep case with the roles swapped: the loop variable walks rows from y1 to y2,
                // and y carries the column, starting from x1.
                yinc = absdx / absdy * Mathf.Sign(dx);
                y = x1-yinc;
                incx = Mathf.Signi(dy);
                end = (int)y2+incx;
                for (int x = (int)y1; x != end; x += incx) setPixelU((int)(y+=yinc), x, col);
            }
        }
        public void drawGradientLineU(float x1, float y1, float x2, float y2, uint col1, uint col2)
        {
            float dx = x2 - x1, dy = y2 - y1, absdx = Math.Abs(dx), absdy = Math.Abs(dy);
            float yinc, y, fr, f;
            int incx, end;
            if (absdx > absdy)
            {
                yinc = absdy / absdx * Mathf.Sign(dy);
                y = y1 - yinc;
                // f runs from 0 towards 1 in steps of 1/length and picks each pixel's mix of col1
                // and col2 in Blend.blendARGB; like y, it starts one step below its first value.
                fr = 1/absdx;
                f = -fr;
                incx = Mathf.Signi(dx);
                end = (int)x2 + incx;
                for (int x = (int)x1; x != end; x += incx) setPixelU(x, (int)(y += yinc), Blend.blendARGB(col1, col2, f+=fr) );
            }
            else
            {
                yinc = absdx / absdy * Mathf.Sign(dx);
                y = x1 - yinc;
                fr = 1/absdy;
                f = -fr;
                incx = Mathf.Signi(dy);
                end = (int)y2 + incx;
                for (int x = (int)y1; x != end; x += incx) setPixelU((int)(y += yinc), x, Blend.blendARGB(col1, col2, f+=fr));
            }
        }
        public void drawWuLineU(float x1, float y1, float x2, float y2, uint col1, uint col2)
        {
            // Endpoints are clamped two pixels in from each edge, so the neighbour pixels at
            // integer-1 and integer+1 stay inside the bitmap.
            x1 = clipX(x1);
            x2 = clipX(x2);
            y1 = clipY(y1);
            y2 = clipY(y2);

            float dx = x2 - x1, dy = y2 - y1, absdx = Math.Abs(dx), absdy = Math.Abs(dy);
            float yinc, y, fr, f, w,w1,w2;
            int integer;
            int incx, end;
            if (absdx > absdy)
            {
                yinc = absdy / absdx * Mathf.Sign(dy);
                y = y1 - yinc;
                fr = 1 / absdx;
                f = -fr;
                incx = Mathf.Signi(dx);
                end = (int)x2 + incx;
                for (int x = (int)x1; x != end; x += incx)
                {
                    y += yinc;
                    f += fr;
                    integer = Mathf.Truncate(y);

                    // w is the fractional part of the minor coordinate; after clamping, y is never
                    // negative.
                    w = y - integer;

                    // w1 for the centre pixel is 0.75 at w=0.5 and 0.5 at w=0 or 1. w2 for the
                    // pixel before is 0.5 at w=0 and 0 from w=0.625 on, and w3 mirrors it. E.g.
                    // w=0.25 gives w1=0.625, w2=0.3 and w3=0.
                    w1 = 0.75f - Mathf.Abs((w) - 0.5f) * 0.5f;
                    w2 = Mathf.Max(0.5f - w * 0.8f, 0);
                    float w3 = Mathf.Max(0.5f - (1 - (w)) * 0.8f, 0);
                    // Each of the three pixels gets the gradient colour at f, passed to
                    // Blend.blendRGB with white and a factor of 1 minus its weight; existing pixel
                    // values are overwritten, not blended.
                    setPixelU(x, integer - 1,
                             Blend.blendRGB(Blend.blendARGB(col1, col2, f), uint.MaxValue, 1 - w2));
                    setPixelU(x, integer + 1,
                             Blend.blendRGB(Blend.blendARGB(col1, col2, f), uint.MaxValue, 1 - w3));
                    setPixelU(x, integer,
                             Blend.blendRGB(Blend.blendARGB(col1, col2, f), uint.MaxValue, 1 - w1));
                       
                }
            }
            else
            {
                // Same three-pixel pass for steep lines, with rows as the loop axis and the spread
                // taken across columns.
                yinc = absdx / absdy * Mathf.Sign(dx);
                y = x1 - yinc;
                fr = 1 / absdy;
                f = -fr;
                incx = Mathf.Signi(dy);
                end = (int)y2 + incx;
                for (int x = (int)y1; x != end; x += incx)
                {
                    y += yinc;
                    f += fr;
                    integer = Mathf.Truncate(y);

                    w = y - integer;

                    w1 = 0.75f - Mathf.Abs((w) - 0.5f) * 0.5f;
                    w2 = Mathf.Max(0.5f - (w) * 0.8f, 0);
                    float w3 = Mathf.Max(0.5f - (1 - (w)) * 0.8f, 0);
                    setPixelU(integer - 1, x,
                             Blend.blendRGB(Blend.blendARGB(col1,col2, f), uint.MaxValue, 1 - w2));
                    setPixelU(integer + 1, x,
                            Blend.blendRGB(Blend.blendARGB(col1, col2, f), uint.MaxValue, 1 - w3));

                    setPixelU(integer, x,
                        Blend.blendRGB(Blend.blendARGB(col1, col2, f), uint.MaxValue, 1 - w1));

                    
                }
            }
        }
        /// <summary>
        /// Values below 2 become 2, and values from Width-2 upward become Width-3; e.g. width 100
        /// maps 1.5 to 2, 98 to 97 and 50 to 50.
        /// </summary>
        private float clipX(float d)
        {
            return (d<2)? 2 : (d>=this.InnerBitmap.Width-2)? this.InnerBitmap.Width-3: d;
        }
        private float clipY(float d)
        {
            return (d<2)? 2 :(d>=this.InnerBitmap.Height-2)? this.InnerBitmap.Height-3: d;
        }
        public QuickMap24 clone()
        {
            return new QuickMap24(this);
        }
        /// <summary>
        /// The finalizer only unlocks; managed objects are released only through Dispose.
        /// </summary>
        ~QuickMap24()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Unlocks in both paths; the Graphics and an owned bitmap are disposed only when called
        /// from Dispose.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            unlockBits();
            if (disposing)
            {
                graphics.Dispose();
                if (ownsBmp) bmp.Dispose();
            }
        }
    }
}
