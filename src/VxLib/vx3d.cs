using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing;
using System.IO;

namespace Vectrix3D.VxLib {
/// <summary>
/// Blending support functions over numeric types and color representations.
/// </summary>
	public abstract class Blend {
		private const float
			BYTE_RP = 1.0f/255.0f,
			TWOTHIRDS = 2.0f/3.0f;
		#region core
		private static byte blendByte(byte fromByte, byte toByte, float factor) {
			// The cast truncates: 10 toward 20 at factor 0.25 gives 12.5, stored as 12. Factors
			// outside 0..1 are not clamped.
			return (byte)(fromByte + factor*(toByte-fromByte));
		}
		public static byte blend3A(byte a1, byte a2, float a2w, byte a3, float a3w) {
			// a2w and a3w weight a2 and a3; e.g. 0.25 and 0.25 mix a2 and a3 evenly, then move
			// halfway from a1 toward that mix.
			return blendA(a1, blendA(a2, a3, a3w / (a2w + a3w)), a2w + a3w);
		}
		public static byte blendA(byte fromA, byte toA, float factor) {
			// Exact 0 and 1 return an endpoint unchanged, without truncation.
			return factor==0.0f ? fromA : factor==1.0f ? toA : blendByte(fromA, toA, factor);
		}
		public static uint blendRGB(uint fromCol, uint toCol) {
			return blendRGB(fromCol, toCol, 0.5f);
		}
		public static uint blendRGBbyAlpha(uint fromCol, uint toCol) {
			// Calls the byte overload, so factor = 1 - alpha/255: an opaque fromCol is kept and
			// alpha 0 gives toCol.
			return blendRGB(fromCol, toCol, ARGB.getAlpha(fromCol));
		}
		public static uint blend3RGB(uint col1, uint col2, uint col3) {
			// col2 and col3 are averaged, then weighted 2/3 against col1, so each of the three
			// counts 1/3.
			return blendRGB(col1, blendRGB(col2, col3), TWOTHIRDS);
		}
		public static uint blend3RGB(uint col1, uint col2, float col2w, uint col3, float col3w) {
			return blendRGB(col1, blendRGB(col2, col3, col3w / (col2w + col3w)), col2w + col3w);
		}
		/// <summary>
		/// Reduces in rounds: one or two leading pairs when the length is not a multiple of 3, then
		/// triples, then recurses on the results. E.g. 7 colors: quo 2, rem 1 gives (0,1), (2,3),
		/// (4,5,6). Pairs and triples count equally in the next round. Empty input gives 0.
		/// </summary>
		public static uint blendRGB(uint[] cols) {
			int colsl = cols.Length;
			switch(colsl) {
				case 0:
					return 0;
				case 1:
					return cols[0];
				case 2:
					return blendRGB(cols[0], cols[1]);
				case 3:
					return blend3RGB(cols[0], cols[1], cols[2]);
			}
			int j = 0, k = 0,
				quo = colsl/3,
				rem = colsl%3;
			uint[] ret = new uint[quo+(rem+1)/2];
			if(rem == 1) {
				ret[0] = blendRGB(cols[0], cols[1]);
				ret[1] = blendRGB(cols[2], cols[3]);
				j = 4;
				k = 2;
			} else if(rem == 2) {
				ret[0] = blendRGB(cols[0], cols[1]);
				j = 2;
				k = 1;
			}
			for(; j < colsl; j += 3) ret[k++] = blend3RGB(cols[j], cols[j+1], cols[j+2]);
			return blendRGB(ret);
		}
		public static uint blendRGB(uint fromCol, uint toCol, byte opacity) {
			// Opacity 255 gives a factor near 0 (keep fromCol); opacity 0 gives 1 (toCol).
			return blendRGB(fromCol, toCol, 1 - opacity * BYTE_RP);
		}
		public static uint blendRGB(uint fromCol, uint toCol, float factor) {
			// Only red, green and blue are blended; the result keeps fromCol's alpha.
			return fromCol==toCol || factor==0.0f ? fromCol : factor==1.0f ? toCol :
				ARGB.fromBytes(ARGB.getAlpha(fromCol), blendByte(ARGB.getRed(fromCol), ARGB.getRed(toCol), factor), blendByte(ARGB.getGreen(fromCol), ARGB.getGreen(toCol), factor), blendByte(ARGB.getBlue(fromCol), ARGB.getBlue(toCol), factor));
		}
		public static uint blendARGB(uint fromCol, uint toCol) {
			return blendARGB(fromCol, toCol, 0.5f);
		}
		public static uint blendARGBbyAlpha(uint fromCol, uint toCol) {
			return blendARGB(fromCol, toCol, ARGB.getAlpha(fromCol));
		}
		public static uint blend3ARGB(uint col1, uint col2, uint col3) {
			return blendARGB(col1, blendARGB(col2, col3), TWOTHIRDS);
		}
		public static uint blend3ARGB(uint col1, uint col2, float col2w, uint col3, float col3w) {
			return blendARGB(col1, blendARGB(col2, col3, col3w / (col2w + col3w)), col2w + col3w);
		}
		/// <summary>
		/// Same reduction as the RGB array version, with alpha blended too.
		/// </summary>
		public static uint blendARGB(uint[] cols) {
			int colsl = cols.Length;
			switch(colsl) {
				case 0:
					return 0;
				case 1:
					return cols[0];
				case 2:
					return blendARGB(cols[0], cols[1]);
				case 3:
					return blend3ARGB(cols[0], cols[1], cols[2]);
			}
			int j = 0, k = 0,
				quo = colsl/3,
				rem = colsl%3;
			uint[] ret = new uint[quo+(rem+1)/2];
			if(rem == 1) {
				ret[0] = blendARGB(cols[0], cols[1]);
				ret[1] = blendARGB(cols[2], cols[3]);
				j = 4;
				k = 2;
			} else if(rem == 2) {
				ret[0] = blendARGB(cols[0], cols[1]);
				j = 2;
				k = 1;
			}
			for(; j < colsl; j += 3) ret[k++] = blend3ARGB(cols[j], cols[j+1], cols[j+2]);
			return blendARGB(ret);
		}
		public static uint blendARGB(uint fromCol, uint toCol, byte opacity) {
			return blendARGB(fromCol, toCol, 1 - opacity * BYTE_RP);
		}
		public static uint blendARGB(uint fromCol, uint toCol, float factor) {
			// Like blendRGB, but alpha is blended as well.
			return fromCol==toCol || factor==0.0f ? fromCol : factor==1.0f ? toCol :
				ARGB.fromBytes(blendByte(ARGB.getAlpha(fromCol), ARGB.getAlpha(toCol), factor), blendByte(ARGB.getRed(fromCol), ARGB.getRed(toCol), factor), blendByte(ARGB.getGreen(fromCol), ARGB.getGreen(toCol), factor), blendByte(ARGB.getBlue(fromCol), ARGB.getBlue(toCol), factor));
		}
		#endregion
	}

/// <summary>
/// An alpha buffer supporting a depth sorted color stack.
/// </summary>
	internal class AlphaBuffer {
		/// <summary>
		/// Linked list kept in descending depth order, starting with the background entry at zFar;
		/// an opaque entry links nothing after it, so it ends the list.
		/// </summary>
		AlphaBufferEntry first = null;

		private uint bgCol;
		private int zFar;
		public AlphaBuffer(uint bgCol, int zFar) {
			first = new AlphaBufferEntry(bgCol, zFar);
			this.bgCol = bgCol;
			this.zFar = zFar;
		}

		/// <summary>
		/// Place a new color at the top of the stack.
		/// </summary>
		/// <param name="col">New top color.</param>
		/// <param name="depth">Depth at which color is placed. Track that BGCOL be placed at lowest depth.</param>
		public void push(uint col, int depth) {
			AlphaBufferEntry abe = new AlphaBufferEntry(col, depth);
			// A depth greater than the head's goes in front; if opaque, it replaces the whole
			// list.
			if(depth > first.depth) {
				// If we are not opaque, we should be placed just before first.
				if(!ARGB.isOpaque(col)) abe.next = first;
				first = abe;
			} else pushSort(first, abe);
		}

		private void pushSort(AlphaBufferEntry cur, AlphaBufferEntry item) {
			// insert <item> in the buffer ahead of the first entry nearer the camera than <item>
			if(cur.next != null) {
				// Equal depth is not less, so a new entry goes after existing entries of the same
				// depth.
				if(cur.next.depth < item.depth) {
					if(!ARGB.isOpaque(item.col)) item.next = cur.next;
					cur.next = item;
				} else pushSort(cur.next, item);
			} else if(!ARGB.isOpaque(cur.col)) cur.next = item;
			// if we reach BGCOL in the buffer, but have not yet been placed, 
			// we are farther away than BGCOL and will not be seen.
		}

		/// <summary>
		/// Pop the accumulated color stack as a single combined color result.
		/// </summary>
		/// <param name="fog">Include fog as an attenuation of the blended colors.</param>
		public uint popBlend(bool fog) {
			// Folds from the head: each entry is mixed by its own alpha over the blend of
			// everything after it.
			return fog?first.getBlend(zFar, bgCol):first.getBlend();
		}
	}

	internal class AlphaBufferEntry {
		public AlphaBufferEntry next;
		public uint col;
		public int depth;
		public AlphaBufferEntry(uint col, int depth) {
			this.col = col;
			this.depth = depth;
		}
		public uint getBlend() {
			return next==null?col:Blend.blendRGBbyAlpha(col, next.getBlend());
		}

		public uint getBlend(int zFar, uint bgCol) {
			// Fog factor is (depth/zFar)^4: depth at half of zFar gives 0.0625, and at zFar the
			// color is fully bgCol.
			uint fogged=Blend.blendRGB(col, bgCol, Mathf.Pow((float)depth/zFar, 4));
			return next==null?fogged:Blend.blendRGBbyAlpha(fogged, next.getBlend(zFar, bgCol));
		}
	}

/// <summary>
/// Support for shareable Maps.
/// </summary>
	public static class MapRegistry {
		/// <summary>
		/// Static and shared by all callers; bitmaps stay alive until Dispose.
		/// </summary>
		static Dictionary<string, Bitmap> reg = new Dictionary<string, Bitmap>();
		static int count = 0;
		/// <summary>
		/// Register a bitmap, adding it on first occurrence.
		/// </summary>
		/// <param name="filename">Path and name of bimap</param>
		/// <returns>The registered clone of the requested bitmap</returns>
		public static Bitmap register(string filename) {
			// Cached by the exact filename string. Callers all get the same Bitmap, so disposing
			// it affects every user.
			if(reg.ContainsKey(filename)) return reg[filename];
			else {
				Image i;
				try {
					i = Image.FromFile(filename);
				} catch(Exception e) {
					throw e;
				}
				// The loaded Image is copied and then disposed, so the file is not held open.
				Bitmap temp = new Bitmap(i),
					ret = copy24(temp);
				i.Dispose();
				temp.Dispose();
				reg.Add(filename, ret);
				count++;
				return ret;
			}
		}

		public static Bitmap register(Image img) {
			Bitmap temp = new Bitmap(img),
				ret = copy24(temp);
			// Disposes the caller's img; it must not be used afterwards.
			img.Dispose();
			temp.Dispose();
			// count is the running key suffix; register(string) advances it too.
			reg.Add("key"+ ++count, ret);
			return ret;
		}

		public static void Dispose() {
			foreach(KeyValuePair<string, Bitmap> kvp in reg) kvp.Value.Dispose();
			// Bitmaps handed out earlier are disposed along with the registry.
			reg.Clear();
		}

		// a 24-bit copy; libgdiplus's Clone keeps the source's pixel format
		private static Bitmap copy24(Bitmap src) {
			Bitmap ret = new Bitmap(src.Width, src.Height, PixelFormat.Format24bppRgb);
			using(Graphics gfx = Graphics.FromImage(ret)) gfx.DrawImage(src, 0, 0, src.Width, src.Height);
			return ret;
		}
	}

/// <summary>
/// Base class for texture-mapping Maps and Image-based object filling CubeMaps.
/// </summary>
	public abstract class Map : IMap, IDisposable {
		public enum FilterMode{Nearest, Bilinear};
		protected Bitmapping.QuickMap24 map;

		private FilterMode filterMode = FilterMode.Bilinear;
		private int tileX = 1, tileY = 1;
		private int width, height;

		// temp variables for reading
		private float tu, tv;
		/// <summary>
		/// Shared scratch fields: reads on one Map instance must not run concurrently.
		/// </summary>
		private uint c, c1, c2;
		private int tix, tiy, ctx, cty;
		private float fx, fy;
		bool isReading = false;
		
		public Bitmap SourceBitmap {get{return map.InnerBitmap;}}

		public Map(Map m):this(m.map.InnerBitmap) {
			filterMode = m.filterMode;
			tileX = m.tileX;
			tileY = m.tileY;
		}

		public Map(Bitmap source) {
			map = new Bitmapping.QuickMap24(ref source);
			// width and height hold the last pixel index, not the size.
			width = source.Width-1;
			height = source.Height-1;
		}

		public FilterMode Filtering {
			get { return filterMode; }
			set { filterMode = value; }
		}

		public int TilingX {
			get { return tileX; }
			set { tileX = Utils.clampi(value, 1, Math.Abs(value)); }
		}

		public int TilingY {
			get { return tileY; }
			set { tileY = Utils.clampi(value, 1, Math.Abs(value)); }
		}

		/// <summary>
		/// GetThumbnailImage requires this delegate; GDI+ does not invoke it.
		/// </summary>
		Image.GetThumbnailImageAbort at = () => true;
		public Image getThumb(Size size) {
			return SourceBitmap.GetThumbnailImage(size.Width, size.Height, at, IntPtr.Zero);
		}

		/// <summary>
		/// Every read must fall between beginRead and endRead; the bits stay locked meanwhile.
		/// </summary>
		public void beginRead() {
			map.lockBits();
			isReading = true;
		}
		public void endRead() {
			map.unlockBits();
			isReading = false;
		}

		// this map returns pixels opaquely 
		protected uint readAt(float tx, float ty) {
			if(!isReading) throw new Exception("Cannot read from closed map");
			// Tiling wraps the coordinate; e.g. width 255, tileX 2, tx 0.75 gives 382.5 % 255 =
			// 127.5. tx 1 wraps to column 0. ty is flipped: ty 0.25, height 255 gives 191.25.
			tu = tx*tileX*width%width;
			tv = (1-ty)*tileY*height%height;
			switch(Filtering) {
				case FilterMode.Nearest:
					return readNearest(tu, tv);
				case FilterMode.Bilinear:
					return readBilinear(tu, tv);
				default:
					return 0;
			}
		}

		private uint readNearest (float tx, float ty) {
			return map.getPixelU((int)tx, (int)ty);
		}

		/// <summary>
		/// Blends the pixel with its neighbour on the side the sample lies; fx and fy become the
		/// distance from the pixel centre (0..0.5). Neighbours clamp at the edge. E.g. tx 10.2: tix
		/// 10, neighbour 9, fx 0.3.
		/// </summary>
		private uint readBilinear (float tx, float ty) {
			tix = (int)tx;
			tiy = (int)ty;
			fx = tx-tix;
			fy = ty-tiy;
			if(fx < 0.5f) {
				ctx = Utils.clampi(tix-1, 0, width);
				fx = 0.5f-fx;
			} else {
				ctx = Utils.clampi(tix+1, 0, width);
				fx -= 0.5f;
			}
			if(fy < 0.5f) {
				cty = Utils.clampi(tiy-1, 0, height);
				fy = 0.5f-fy;
			} else {
				cty = Utils.clampi(tiy+1, 0, height);
				fy -= 0.5f;
			}
			c1 = Blend.blendRGB(map.getPixelU(tix,tiy), map.getPixelU(ctx, tiy), fx); // above blend
			c2 = Blend.blendRGB(map.getPixelU(tix,cty), map.getPixelU(ctx, cty), fx); // below blend
			c= Blend.blendRGB(c1, c2, fy);
			return c;
		}

	#region IDisposable Members

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing) {
			// The finalizer path leaves map alone, as it may already be finalized.
			if(disposing) map.Dispose();
		}
		~Map() { Dispose(false); }
	#endregion
	}

/// <summary>
/// Implements readable texture maps.
/// </summary>
	public class DiffuseMap:Map, ICloneable {
		protected DiffuseMap(DiffuseMap tm) : base(tm) {}

		public DiffuseMap(Bitmap source):base(source) {}

		public uint read(Pointf2d texel) {
			return read(texel.x, texel.y);
		}

		public uint read(float tx, float ty) {
			return readAt(tx, ty);
		}

		#region ICloneable Members

		public object Clone() {
			return new DiffuseMap(this);
		}
		#endregion
	}

/// <summary>
/// A map that accesses its blue channel as alpha information.
/// </summary>
	public class AlphaMap:Map, ICloneable {
		protected AlphaMap(AlphaMap am): base(am) {}
		public AlphaMap(Bitmap source):base(source) {}
		public byte read(Pointf2d texel) {
			return read(texel.x, texel.y);
		}

		public byte read(float tx, float ty) {
			// Only the blue channel is read, as 0..255.
			return ARGB.getBlue(readAt(tx, ty));
		}

	#region ICloneable Members

		public object Clone() {
			return new AlphaMap(this);
		}
	#endregion
	}

/// <summary>
/// Class representing normal map(s), used for emulating bumpy surfaces.
/// </summary>
	public class BumpMap:Map, ICloneable {
		private const float DBL_BYTE_RP = 2.0f/255.0f;
		private uint col;
		protected BumpMap(BumpMap bm): base(bm) {}
		public BumpMap(Bitmap source):base(source) { }

		public Vectorf4d read(Pointf2d texel) {
			return read(texel.x, texel.y);
		}

		public Vectorf4d read(float tx, float ty) {
			col = readAt(tx, ty);
			// Each channel maps 0..255 to -1..1 via byte*2/255 - 1, e.g. 0 gives -1, 128 about
			// 0.004, 255 gives 1. The result is not normalized.
			return new Vectorf4d(ARGB.getRed(col)*DBL_BYTE_RP-1, ARGB.getGreen(col)*DBL_BYTE_RP-1, ARGB.getBlue(col)*DBL_BYTE_RP-1);
		}
	#region ICloneable Members

		public object Clone() {
			return new BumpMap(this);
		}
	#endregion
	}

/// <summary>
/// A display image that is mapped onto the background at rendering time.
/// </summary>
public class CubeMap : IMap, ICloneable, IDisposable {
	//map order: right, left, up, down, near, far
	private const int RIGHT=0, LEFT=1, UP=2, DOWN=3, NEAR=4, FAR=5,
		X=0, Y=1, Z=2,
		POS=0, NEG=1,
		U=0, V=1;

	DiffuseMap[] maps;
	/// <summary>
	/// For each axis and direction, the sign applied to the u and v coordinates read on that face.
	/// </summary>
	int[,,] sign = {{{-1, 1}, { 1, 1}}, // X+, X-
					{{ 1,-1}, { 1, 1}}, // Y+, Y-
					{{ 1, 1}, {-1, 1}}}; // Z+, Z-
	Bitmap thumb;

	/// <summary>
	/// Each face map and the thumbnail are cloned.
	/// </summary>
	protected CubeMap(CubeMap cm) {
		maps = new DiffuseMap[6];
		for(int i=0; i<6; i++) {
			maps[i] = (DiffuseMap)cm.maps[i].Clone();
		}
		thumb = (Bitmap)cm.thumb.Clone();
	}

	/// <summary>
	/// Initialize a CubeMap.
	/// </summary>
	/// <param name="bitmaps">Array of 6 symmetric bitmaps. Order is: Right, Left, Up, Down, Near, Far</param>
	public CubeMap(Bitmap[] bitmaps) {
		if(bitmaps.Length != 6) throw new Exception("CubeMap expected 6 bitmaps.");
		if(!Array.TrueForAll<Bitmap>(bitmaps, delegate(Bitmap b) { return b != null; })) throw new Exception("Non-instanciated bitmap(s) passed to CubeMap.");
		// Uniqueness is by reference, since Bitmap does not override Equals: the same object twice
		// fails, two identical-looking bitmaps pass.
		if(!Array.TrueForAll<Bitmap>(bitmaps, delegate(Bitmap b) { return Array.IndexOf<Bitmap>(bitmaps, b) == Array.LastIndexOf<Bitmap>(bitmaps, b); })) throw new Exception("CubeMap require 6 unique bitmaps.");

		maps = new DiffuseMap[6];
		for(int i=0; i<6; i++) {
			maps[i] = new DiffuseMap(bitmaps[i]);
		}
		createThumb();
	}

	public Map.FilterMode Filtering {
		// Reads face 0; the setters keep all six faces in step.
		get { return maps[0].Filtering; }
		set { 
			Array.ForEach<DiffuseMap>(maps, delegate(DiffuseMap tm) {tm.Filtering = value;});
		}
	}

	public int TilingX {
		get { return maps[0].TilingX; }
		set {
			Array.ForEach<DiffuseMap>(maps, delegate(DiffuseMap tm) {
				tm.TilingX = Utils.clampi(value, 1, Math.Abs(value));
			});
		}
	}

	public int TilingY {
		get { return maps[0].TilingY; }
		set {
			Array.ForEach<DiffuseMap>(maps, delegate(DiffuseMap tm) {
				tm.TilingY = Utils.clampi(value, 1, Math.Abs(value));
			});
		}
	}

	private void createThumb() {
		// Assembling maps.
		thumb = new Bitmap(100, 75, PixelFormat.Format24bppRgb);
		Graphics gfx = Graphics.FromImage(thumb);
		gfx.DrawImage(maps[RIGHT].SourceBitmap, new Rectangle(50, 25, 25, 25), new Rectangle(0, 0, maps[RIGHT].SourceBitmap.Width-1, maps[RIGHT].SourceBitmap.Height-1), GraphicsUnit.Pixel);
		gfx.DrawImage(maps[LEFT].SourceBitmap, new Rectangle(0, 25, 25, 25), new Rectangle(0, 0, maps[LEFT].SourceBitmap.Width-1, maps[LEFT].SourceBitmap.Height-1), GraphicsUnit.Pixel);
		gfx.DrawImage(maps[UP].SourceBitmap, new Rectangle(25, 0, 25, 25), new Rectangle(0, 0, maps[UP].SourceBitmap.Width-1, maps[UP].SourceBitmap.Height-1), GraphicsUnit.Pixel);
		gfx.DrawImage(maps[DOWN].SourceBitmap, new Rectangle(25, 50, 25, 25), new Rectangle(0, 0, maps[DOWN].SourceBitmap.Width-1, maps[DOWN].SourceBitmap.Height-1), GraphicsUnit.Pixel);
		gfx.DrawImage(maps[NEAR].SourceBitmap, new Rectangle(25, 25, 25, 25), new Rectangle(0, 0, maps[NEAR].SourceBitmap.Width-1, maps[NEAR].SourceBitmap.Height-1), GraphicsUnit.Pixel);
		gfx.DrawImage(maps[FAR].SourceBitmap, new Rectangle(75, 25, 25, 25), new Rectangle(0, 0, maps[FAR].SourceBitmap.Width-1, maps[FAR].SourceBitmap.Height-1), GraphicsUnit.Pixel);
		gfx.Dispose();
	}

	Image.GetThumbnailImageAbort at = () => true;
	public Image getThumb(Size size) {
		return thumb.GetThumbnailImage(size.Width, size.Height, at, IntPtr.Zero);
	}

	public void beginRead() {
		// All six faces are locked, since read may pick any of them.
		foreach(DiffuseMap tm in maps) tm.beginRead();
	}

	public void endRead() {
		foreach(DiffuseMap tm in maps) tm.endRead();
	}
		
	public uint read(Vectorf4d reflection) {
		Vectorf4d r = Vectorf4d.normalize(reflection);
		float
			xAbs = Mathf.Abs(r.x),
			yAbs = Mathf.Abs(r.y),
			zAbs = Mathf.Abs(r.z);
		// The component with the largest magnitude picks the face; ties go to x, then y.
		if(xAbs >= yAbs && xAbs >= zAbs) {
			if(r.x > 0) {
				return readSide(RIGHT,	sign[X, POS, U]*r.z, sign[X, POS, V]*r.y, r.x);
			} else { // r.x <= 0
				return readSide(LEFT,	sign[X, NEG, U]*r.z, sign[X, NEG, V]*r.y, xAbs);
			}
		} else if(yAbs >= xAbs && yAbs >= zAbs) {
			if(r.y > 0) {
				return readSide(UP,	sign[Y, POS, U]*r.x, sign[Y, POS, V]*r.z, r.y);
			} else { //r.y <= 0
				return readSide(DOWN,	sign[Y, NEG, U]*r.x, sign[Y, NEG, V]*r.z, yAbs);
			}
		} else { // zAbs >= xAbs, yAbs
			if(r.z > 0) {
				return readSide(NEAR,	sign[Z, POS, U]*r.x, sign[Z, POS, V]*r.y, r.z);
			} else { // r.z <= 0
				return readSide(FAR,	sign[Z, NEG, U]*r.x, sign[Z, NEG, V]*r.y, zAbs);
			}
		}
	}

	private uint readSide(int mapIndex, float tx, float ty, float major) {
		// Dividing by the major component projects onto the face at distance 1 (-1..1), then
		// mapped to 0..1. E.g. r = (0.8, 0.6, 0) reads RIGHT at (0.5, 0.875).
		major = 1/major;
		return maps[mapIndex].read((tx*major+1)*0.5f, (ty*major+1)*0.5f);
	}

	#region ICloneable Members

	public object Clone() {
		return new CubeMap(this);
	}
	#endregion

	#region IDisposable Members

	public void Dispose() {
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	protected virtual void Dispose(bool disposing) {
		if(disposing) {
			thumb.Dispose();
			Array.ForEach<DiffuseMap>(maps, delegate(DiffuseMap tm) {tm.Dispose();});
		}
	}
	~CubeMap() { Dispose(false); }
	#endregion
}

/// <summary>
/// Abstract class implementing text rendering using pictorial symbols. 
/// Text symbols which provide pixel data to be used as GTree material textures.
/// </summary>
/// <remarks>
/// Provide a persistent link to symbol data for GText using images by textual symbols. 
/// Text symbols are used for GTree color mapping.
/// </remarks>
public abstract class SymbolAssembler {
	/// <summary>
	/// 80 characters, matching defSymbolNbr; their order must match the grid cells row by row.
	/// </summary>
	public const string defSymbolStr = "ABCDEFGHIJKLMNOPQRSTUVWXYZÅÄÖabcdefghijklmnopqrstuvwxyzåäö0123456789.,':-()!?@& ";
	private const int defSymbolNbr = 80, defSymbolStride = 10;

	public static Bitmap assemble(string text, Bitmap symbolBmp) {
		return assemble(text, symbolBmp, defSymbolStr, defSymbolNbr, defSymbolStride);
	}

	/// <summary>
	/// Assemble image from symbols.
	/// </summary>
	/// <param name="text">The text to assemble image for</param>
	/// <param name="symbolBmp">Symbols bitmap. Assumed to be a gridmap with default image borders (1 pixel).</param>
	/// <param name="symbolStr">Symbol corresponding to the image grid</param>
	/// <param name="symbolNbr">Number of symbols on the symbol bitmap</param>
	/// <param name="symbolStride">Number of symbols per line on the symbol bitmap</param>
	public static Bitmap assemble(string text, Bitmap symbolBmp, string symbolStr, int symbolNbr, int symbolStride) {
		int symbolRows = symbolNbr/symbolStride;
		// Each line of cells has stride+1 border pixels; e.g. width 331, stride 10 gives (331 -
		// 11) / 10 = 32 px per symbol. Integer division drops any remainder.
		int imgWidth = (symbolBmp.Width-symbolStride-1)/symbolStride,
			imgHeight = (symbolBmp.Height-symbolRows-1)/symbolRows;
		if(text == string.Empty) throw new Exception("SymbolAssembler: Empty string found");

		Bitmap ret = new Bitmap(imgWidth*text.Length, imgHeight, PixelFormat.Format24bppRgb);
		Graphics gfx = Graphics.FromImage(ret);
		for(int i=0; i<text.Length; i++) {
			// Case-sensitive; the first match wins.
			int j = symbolStr.IndexOf(text[i]);
			if(j == -1) {
				// Both are disposed before throwing so the partial bitmap is released.
				gfx.Dispose();
				ret.Dispose();
				throw new Exception("SymbolAssembler: Provided symbol unavailable");
			}
			// Column j%stride, row j/stride; adding the index again counts one border pixel per
			// earlier cell, and +1 below skips the leading border. E.g. j 12, stride 10, 32x32: x
			// 66, y 33, read from (67, 34).
			int x = (j%symbolStride)*imgWidth+j%symbolStride,
				y = (j/symbolStride)*imgHeight+j/symbolStride;
			RectangleF sourceRect = new RectangleF(x+1, y+1, imgWidth, imgHeight);
			RectangleF destRect = new RectangleF(i*imgWidth, 0, imgWidth, imgHeight);
			gfx.DrawImage(symbolBmp, destRect, sourceRect, GraphicsUnit.Pixel);
		}
		gfx.Dispose();

		return ret;
	}
}

/// <summary>
/// Base spline shape. Create via composition of a base quad, which determines control mesh.
/// </summary>
/// <remarks>
/// Provide methods for Hermite and Bezier spline computation.
/// A control quad defines the control mesh of 4 points for the underlying spline.
/// Number of triangles of the spline surface is determined by the res(Resolution) value found in subclasses.
/// All methods rely on triangles as provided by the control quad, in order to surface correctly.
/// </remarks>
public abstract class SplineShape : MeshShape {
	protected Vertex[][] ctrlMesh;
	private QuadShape sourceQuad;
	protected SplineShape(SplineShape sm) : base(sm) {
		MeshShape.copy2dArray(sm.ctrlMesh, ref ctrlMesh);
		sourceQuad = (QuadShape)sm.sourceQuad.clone();
	}
	public SplineShape(QuadShape sourceQuad) {
		this.sourceQuad = sourceQuad;
		// Shares the quad's mesh array, so edits to ctrlMesh reach sourceQuad directly.
		this.ctrlMesh = sourceQuad.mesh;
	}

	public QuadShape ControlQuad {
		get { return sourceQuad; }
	}

	public override ListC<Vertex> CoreVertices { get {return sourceQuad.Vertices;} }
	public override ListC<Triangle> CoreTriangles { get {return sourceQuad.Triangles;} }

	// construct MeshShape internals
	public override void update() {
		// Writes the control mesh back before triangulating, in case ctrlMesh was replaced.
		sourceQuad.mesh = ctrlMesh;
		sourceQuad.triangulate();
	}

	// cubic bezier blending function
	public float B1 (float u) { return u*u*u; }
	public float B2 (float u) { return 3*u*u*(1-u); }
	public float B3 (float u) { return 3*u*(1-u)*(1-u); }
	public float B4 (float u) { return (1-u)*(1-u)*(1-u); }

	// hermite blending function
	public float H1 (float u) { return (2*(u*u*u) - 3*(u*u) + 1); }
	public float H2 (float u) { return (2*(-u*u*u) + 3*(u*u)); }
	public float H3 (float u) { return (u*u*u - 2*(u*u) + u); }
	public float H4 (float u) { return (u*u*u - u*u); }
}


/// <summary>
/// A plane constructed of a single Bezier patch, defined over a resolution of declared unit subdivisions.
/// </summary>
public class BezierPatchShape : SplineShape {
	int res;
	/// <summary>
	/// buildSurface reads ctrlMesh[0..3][0..3] from this quad.
	/// </summary>
	public BezierPatchShape(float side, int res) : base(new QuadShape(side, 3, 3)) {
		// res must be set before update, which reads it, and must be at least 1.
		this.res = res;
		properties["label"].Value = "BezierPatch";
		update();
	}

	protected BezierPatchShape(BezierPatchShape bp) : base(bp) {
		this.res = bp.res;
		update();
	}

	public override void update() {
		// The control quad is restored first; buildSurface then replaces mesh before triangulate
		// reads it.
		base.update();
		buildSurface();
		triangulate();
		needUpdate = false;
	}

	private void buildSurface() {
		float u, v;
		Vertex[][] bufmesh = new Vertex[4][];
		// for each column i, resolve bezier blend accross all column rows re u domain
		for(int i=0; i <= 3; i++) {
			bufmesh[i] = new Vertex[res+1];
			for(int j=0; j <= res; j++) {
				// u runs from 1 down to 0, so j 0 lands on ctrlMesh[i][0], weighted by B1.
				u = 1.0f - j/(float)res;
				bufmesh[i][j] = new Vertex(ctrlMesh[i][0]*B1(u) + ctrlMesh[i][1]*B2(u) + ctrlMesh[i][2]*B3(u) + ctrlMesh[i][3]*B4(u));
			}
		}
		// create surface core mesh
		mesh = new Vertex[res+1][];
		for(int j=0; j <= res; j++) {
			u = 1.0f - j/(float)res;
			mesh[j]= new Vertex[res+1];
			// for each blended column, resolve second bezier blend accross all final values
			for(int i=0; i <= res; i++) {
				v = (float)i/res;
				Vertex cpt = new Vertex(bufmesh[0][j]*B1(v) + bufmesh[1][j]*B2(v) + bufmesh[2][j]*B3(v) + bufmesh[3][j]*B4(v));
				// u falls with j, v rises with i; e.g. res 4, j 1, i 3 gives (0.75, 0.75).
				cpt.texel = new Pointf2d(u, v);
				mesh[j][i] = cpt;
			}
		}
	}

	public override Shape clone() {
		return new BezierPatchShape(this);
	}
}
}
