/*
 * Declares what a map offers: a filter mode, tile counts in X and Y, a thumbnail image of a given
 * size, and disposal.
 */
using System;
using System.Drawing;

namespace Vectrix3D.VxLib
{
    public interface IMap : System.IDisposable
    {
        Map.FilterMode Filtering { get; set; }
        int TilingX { get; set; }
        int TilingY { get; set; }
        Image getThumb(Size size);
    };
}
