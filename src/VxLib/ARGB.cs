/*
 * Packs and unpacks 32-bit colours laid out as alpha in the top byte, then red, green and blue.
 * The class is abstract and has no instance members, so it is used only through its static
 * helpers. Conversions to and from System.Drawing.Color ignore the Color's alpha and always
 * produce an opaque colour.
 */
using System;
using System.Drawing;


namespace Vectrix3D.VxLib
{
	public abstract class ARGB
	{
		private const UInt32 ALPHAMASK = 0xff000000;
		private const UInt32 REDMASK = 0xff0000;
		private const UInt32 GREENMASK = 0xff00;
		private const UInt32 BLUEMASK = 0xff;

		private const int ALPHASHIFT = 24;
		private const int REDSHIFT = 16;
		private const int GREENSHIFT = 8;
		private const int BLUESHIFT = 0;

		#region methods

		public static byte getRed(uint col) { return (byte)((col & REDMASK) >> REDSHIFT); }
		public static byte getGreen(uint col) { return (byte)((col & GREENMASK) >> GREENSHIFT); }
		public static byte getBlue(uint col) { return (byte)(col & BLUEMASK); }
		public static byte getAlpha(uint col) { return (byte)((col & ALPHAMASK) >> ALPHASHIFT); }

		/// <summary>
		/// factor is meant to lie in 0..1, so 0.5 gives 127 after truncation.
		/// </summary>
		public static uint setAlpha(uint col, float factor) { return setAlpha(col, (byte)(factor * 255)); }
		/// <summary>
		/// Keeps the RGB bits of col and puts opacity in the top byte.
		/// </summary>
		public static uint setAlpha(uint col, byte opacity) { return ((uint)opacity << ALPHASHIFT) | (col & ~ALPHAMASK); }
		
		public static bool isOpaque(uint col) { return getAlpha(col) == 255; }
		public static bool IsTransparent(uint col) { return getAlpha(col) == 0; }
  
		/// <summary>
		/// The arguments are swapped on purpose: the result has source's RGB with col's alpha.
		/// </summary>
		public static uint copyRGBFrom(uint col, uint source) { return copyAlphaFrom(source, col); }
		public static uint copyAlphaFrom(uint col, uint source) { return setAlpha(col, getAlpha(source)); }

		public static uint fromBytes(byte alpha, byte red, byte green, byte blue)
		{
			uint uAlpha = (uint)alpha << ALPHASHIFT;
			uint uRed = (uint)red << REDSHIFT;
			uint uGreen = (uint)green << GREENSHIFT;
			uint uBlue = blue;
			// Adding gives the same result as OR here, because the four fields never overlap.
			return uAlpha + uRed + uGreen + uBlue;
		}

		public static uint fromColor(Color col) { return fromBytes(255, col.R, col.G, col.B); }
		public static Color toColor(uint col)
		{
			int red = (int)((col & REDMASK) >> REDSHIFT);
			int green = (int)((col & GREENMASK) >> GREENSHIFT);
			int blue = (int)(col & BLUEMASK);

			// The packed alpha is dropped, so the returned Color is always opaque.
			return Color.FromArgb(red, green, blue);
		}

		/// <summary>
		/// Flips RGB but leaves alpha alone
		/// </summary>
		/// <param name="col">Input color</param>
		/// <returns>Inverted color</returns>
		public static uint invert(uint col)
		{
			uint alpha = col & ALPHAMASK;
			// BLUEMASK is used here as the constant 255, so red 200 becomes 55.
			uint red = BLUEMASK - getRed(col);
			uint green = BLUEMASK - getGreen(col);
			uint blue = BLUEMASK - getBlue(col);

			return alpha + (red << REDSHIFT) + (green << GREENSHIFT) + blue;
		}

		public static string ToString(uint col)
		{
			// Order is alpha, red, green, blue, for example "255,10,20,30".
			return String.Format("{0},{1},{2},{3}", getAlpha(col), getRed(col), getGreen(col), getBlue(col));
		}

		#endregion
	}
}
