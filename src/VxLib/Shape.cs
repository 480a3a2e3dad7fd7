using System;
using System.Drawing;
using System.Collections.Generic;
using System.Collections;

namespace Vectrix3D.VxLib {

	/// <summary>Handles basic geometric shapes of all kinds and vertices and outer shapes.</summary>
	public class  Shape : SceneTreeNode, ITypedCloneable<Shape>, IDisposable, IEnumerable<Shape>, IEnumerable {
		/// <summary>This contains the shape properties.</summary>
		public ShapePropertyBag properties;
		/// <summary>This will be true if this shape needs to update; false, otherwise.</summary>
		public bool needUpdate = false;
		/// <summary>This will be this shape's parent shape.</summary>
		public Shape parentShape = null;

		// bags
		private ShapePropertyBag mtrlOptBag;
		private ShapePropertyBag diffuseOptBag;
		private ShapePropertyBag alphaOptBag;
		private ShapePropertyBag bumpOptBag;
		private ShapePropertyBag cubeOptBag;
		private CubeSidePropertyBag cubeSideOptBag;

		// vertices, triangles, etc
		protected ListC<Vertex>   vertices  = new ListC<Vertex>();
		protected ListC<Triangle> triangles = new ListC<Triangle>();
		protected ListC<Segment>  segments  = new ListC<Segment>();
		private List<Shape> items = new List<Shape>();

		// transformation matrices
		private Matrixf4d transform   = new Matrixf4d();
		/// <summary>
		/// Translation, rotation and scale accumulate in separate matrices. Each call puts the new
		/// matrix on the left of its own part, so within one kind the latest call is applied last.
		/// </summary>
		private Matrixf4d translateMx = new Matrixf4d();
		private Matrixf4d rotateMx    = new Matrixf4d();
		private Matrixf4d scaleMx     = new Matrixf4d();




		/// <summary>Sole constructor. Creates an empty shape.</summary>
		public Shape () {
			// initProperties is virtual and runs from this constructor. A derived override
			// therefore runs before the derived constructor body, and it must not depend on
			// anything that body sets.
			initProperties ();
		}



		// this constructor is used in cloning
		protected Shape (Shape shape) : base (shape) {
			// clone geometry
			vertices = shape.Vertices.clone ();
			triangles = shape.Triangles.clone ();

			// update appropriate references
			foreach (Triangle t in triangles) {
				// Each copied triangle still points at the source shape's vertices, so it is
				// re-pointed to the vertex at the same index in the cloned list. This relies on
				// the cloned list keeping the source order, and on every triangle vertex being in
				// the source's vertex list. IndexOf returns -1 for a vertex that is not there, and
				// the indexer then throws. Each lookup is a linear search, so cloning costs about
				// triangles × vertices comparisons.
				t.v1 = vertices[shape.vertices.IndexOf (t.v1)];
				t.v2 = vertices[shape.vertices.IndexOf (t.v2)];
				t.v3 = vertices[shape.vertices.IndexOf (t.v3)];
			}

			segments = shape.Segments.clone ();
			// update appropriate references
			foreach (Segment s in segments) {
				// Segments are re-pointed to the cloned vertices the same way as triangles, under
				// the same rule that their ends belong to the source vertex list.
				s.v1 = vertices[shape.vertices.IndexOf (s.v1)];
				s.v2 = vertices[shape.vertices.IndexOf (s.v2)];
			}

			// clone properties
			EditProperty ep = getProperty;
			EditProperty sp = setProperty;
			properties = new ShapePropertyBag (shape.properties, ep, sp);

			// Each option bag is tied to the matching entry of the new properties bag, so this has
			// to come after properties is built.
			diffuseOptBag = new ShapePropertyBag (shape.diffuseOptBag, ep, sp, properties["diffusemap"]);
			alphaOptBag = new ShapePropertyBag (shape.alphaOptBag, ep, sp, properties["alphamap"]);
			bumpOptBag = new ShapePropertyBag (shape.bumpOptBag, ep, sp, properties["bumpmap"]);
			cubeOptBag = new ShapePropertyBag (shape.cubeOptBag, ep, sp, properties["cubemap"]);
			cubeSideOptBag = new CubeSidePropertyBag (shape.cubeSideOptBag, ep, sp);
			mtrlOptBag = new ShapePropertyBag (shape.mtrlOptBag, ep, sp, properties["material"]);

			// clone transforms
			translateMx = shape.translateMx.clone ();
			rotateMx = shape.rotateMx.clone ();
			scaleMx = shape.scaleMx.clone ();

			// clone items
			foreach (Shape child in shape)
				addItem (child.clone());
		}


		/// <summary>The list of vertices in this shape.</summary>
		[System.ComponentModel.Browsable (false)]
		public virtual ListC<Vertex> Vertices{
			get { return vertices; }
		}
		/// <summary>The list of vertices that constitute this shape's mesh.</summary>
		[System.ComponentModel.Browsable (false)]
		public virtual ListC<Vertex> CoreVertices{
			// This is the same list as Vertices here, but derived classes may override the two
			// separately. The bounds use this one, while applyTransform uses Vertices.
			get { return vertices; }
		}
		/// <summary>The list of trangles in this shape.</summary>
		[System.ComponentModel.Browsable (false)]
		public virtual ListC<Triangle> Triangles{
			get { return triangles; }
		}
		/// <summary>The list of triangles that constitute this shape's mesh.</summary>
		[System.ComponentModel.Browsable (false)]
		public virtual ListC<Triangle> CoreTriangles{
			get { return triangles; }
		}
		/// <summary>The list of segments in this shape.</summary>
		[System.ComponentModel.Browsable (false)]
		public virtual ListC<Segment> Segments{
			get { return segments; }
		}
		/// <summary>This shape's transform matrix.</summary>
		[System.ComponentModel.Browsable (false)]
		public virtual Matrixf4d Transform {
			// Scale is applied first, then rotation, then translation, whatever order translate,
			// rotate and scale were called in. For example, scaling by 2 and translating x by 5
			// sends (1,0,0) to (2,0,0) and then to (7,0,0). A new matrix is built on every read.
			get { return translateMx * rotateMx * scaleMx; }
		}
		/// <summary>This is this shape's transform matrix with all of this shape's ancestors' applied to it.</summary>
		[System.ComponentModel.Browsable (false)]
		public Matrixf4d GlobalTransform {
			// The parent's global matrix goes on the left, so the local transform is applied
			// before the ancestors' transforms. This recurses up the whole chain on every read, so
			// the cost grows with depth.
			get { return (parentShape == null) ? Transform : (parentShape.GlobalTransform * Transform); }
		}
		/// <summary>Applies translating to a given matrix onto this shape's transform matrix.</summary>
		/// <param name="mx">The matrix with the translation values. For a matrix in the format below, use a call similar to t(new p(x, y, z))):<br/>
		/// [ 1 0 0 x ]<br/>
		/// [ 0 1 0 y ]<br/>
		/// [ 0 0 1 z ]<br/>
		/// [ 0 0 0 1 ]</param>
		public virtual void translate (Matrixf4d mx) { translateMx = mx * translateMx; }
		/// <summary>Applies rotation to a given matrix onto this shape's transform matrix.</summary>
		/// <param name="mx">The matrix with the rotation values. For a matrix in the format below, use a call like rotateY, where Y is any axis etc):<br/>
		/// [ x y z 0 ]<br/>
		/// [ x y z 0 ]<br/>
		/// [ x y z 0 ]<br/>
		/// [ 0 0 0 1 ]</param>
		public virtual void rotate (Matrixf4d mx) { rotateMx = mx * rotateMx; }
		/// <summary>Applies scaling to a given matrix onto this shape's transform matrix.</summary>
		/// <param name="mx">The matrix with the scaling values. For a matrix in the format below, use a call similar to scale(Matrixf4d.scalingMatrix (new Pointf4d (float, float, float))):<br/>
		/// [ x 0 0 0 ]<br/>
		/// [ 0 y 0 0 ]<br/>
		/// [ 0 0 z 0 ]<br/>
		/// [ 0 0 0 1 ]</param>
		public virtual void scale (Matrixf4d mx) { scaleMx = mx * scaleMx; }
		/// <summary>Applies a custom transform to all the vertices of this shape.</summary>
		/// <param name="m">The matrix with the custom transform.</param>
		public Shape applyTransform (Matrixf4d m) {
			// This bakes the matrix into this shape's own vertices in place. The transform
			// matrices and the child shapes are left unchanged.
			Vertices.ForEach (delegate (Vertex v) { v.applyTransform (m); });
			return this;
		}
		/// <summary>Returns a clone of this shape with a custom transform applied to all the vertices of the clone. Leaves the geometry of the current shape untouched.</summary>
		/// <param name="m">The matrix with the custom transform.</param>
		public Shape getApplyTransform (Matrixf4d m) { return clone ().applyTransform (m); }
		/// <summary>Resets this shape's transform matrix to identity (ie leaves no transform applied).</summary>
		public virtual void resetTransform () {
			// The matrices are reset in place rather than replaced.
			translateMx.resetToIdentity ();
			rotateMx.resetToIdentity ();
			scaleMx.resetToIdentity ();
		}



		/// <summary>Clears vertices, etc.</summary>
		protected void clear () { Vertices.Clear (); Triangles.Clear (); Segments.Clear (); }
		/// <summary>See how many vertices this shape has, including its child shapes.</summary>
		/// <returns>The total number of vertices of this shape and its descendants.</returns>
		public int vertexCount () {
			// The count always includes all descendants, whereas polyCount recurses only on
			// request.
			int count = Vertices.Count;
			foreach (Shape item in this) count += item.vertexCount ();
			return count;
		}
		/// <summary>See how many polygons this shape has.</summary>
		/// <param name="recurse">Include child shapes in the count?</param>
		/// <returns>The total number of polygons (triangles / segments) of this shape.</returns>
		public int polyCount (bool recurse) {
			// Segments count as polygons along with triangles.
			int count = Triangles.Count + Segments.Count;
			if (recurse) foreach (Shape item in this) count += item.polyCount (true);
			return count;
		}
		/// <summary>Find the maximum X, Y, Z values any vertex of this shape has, ignoring its transform</summary>
		/// <returns>A point with the maximum X, Y, Z of any vertex of this shape, without transform.</returns><remarks>Use x, y, z fields of the return value to get individual dimension values.</remarks>
		public Pointf4d getConvexMax () {
			// With no vertices the result stays at negative infinity on every axis, so callers
			// must handle an empty shape. Child shapes are not included.
			float maxX = float.NegativeInfinity, maxY = float.NegativeInfinity, maxZ = float.NegativeInfinity;
			foreach (Pointf4d v in CoreVertices) {
				maxX = Mathf.Max (maxX, v.x);
				maxY = Mathf.Max (maxY, v.y);
				maxZ = Mathf.Max (maxZ, v.z);
			}
			return new Pointf4d (maxX, maxY, maxZ);
		}
		/// <summary>Find the minimum X, Y, Z values any vertex of this shape has, ignoring its transform.</summary>
		/// <returns>A point with the minimum X, Y, Z of any vertex of this shape, without transform.</returns><remarks>Use x, y, z fields of the return value to get individual dimension values.</remarks>
		public Pointf4d getConvexMin () {
			// With no vertices the result stays at positive infinity on every axis. Child shapes
			// are not included.
			float minX = float.PositiveInfinity, minY = float.PositiveInfinity, minZ = float.PositiveInfinity;
			foreach (Pointf4d v in CoreVertices) {
				minX = Mathf.Min (minX, v.x);
				minY = Mathf.Min (minY, v.y);
				minZ = Mathf.Min (minZ, v.z);
			}
			return new Pointf4d (minX, minY, minZ);
		}
		/// <summary>Wether this shape is a child shape of the specified potential ancestor shape.</summary>
		public bool descendantOf (Shape shape) { return parentShape != null && (parentShape.Equals (shape) || parentShape.descendantOf (shape)); }




		///<summary>Enumerator to enable foreach() </summary>
		IEnumerator<Shape> IEnumerable<Shape>.GetEnumerator () { return ((IEnumerable<Shape>)items).GetEnumerator(); }
		///<summary>Enumerator to enable foreach() </summary>
		IEnumerator IEnumerable.GetEnumerator () { return ((IEnumerable)items).GetEnumerator(); }
		///<summary>child shapes of this shape.</summary>
		public Shape this[int index] {
			// Unlike addItem, the setter leaves the new child's parentShape as it is, and it does
			// not dispose the child it replaces.
			get { return items[index]; }
			set { items[index] = value; }
		}
		/// <summary>Adds a child shape to this shape.</summary>
		/// <param name="s">The shape to be added.</param>
		public virtual void addItem (Shape s) { s.parentShape = this; items.Add (s); }
		/// <summary>Find out how many child shapes there are. This is not the same as polyCount, which includes child shapes.</summary>
		/// <returns>The number of child shapes of this shape.</returns>
		public int countItems () { return items.Count; }
		/// <summary>Removes a child shape from this shape.</summary>
		/// <param name="shape"></param>
		public void removeItem (Shape shape) { items.Remove (shape); }
		/// <summary>Removes and disposes all child shapes of this shape.</summary>
		public void clearItems () { foreach (Shape vs in items) vs.Dispose (); items.Clear (); }
		/// <summary>Should be called after modifying polygonic (not transformation) data.</summary>
		public virtual void update () { needUpdate = false; }
		/// <summary>Copies this shape. Truly copies, not just returning another reference to this shape.</summary>
		public virtual Shape clone () { return new Shape (this); }




		// disposing stuff - standard .net implementation of IDisposable
		/// <summary>Dispose this object. Use only when you finally get rid of a shape.</summary>
		public void Dispose () {
			// Full cleanup has run by this point, so the finalizer is suppressed.
			Dispose (true);
			GC.SuppressFinalize (this);
		}
		/// <summary> Dispose the option bags as well as all child shapes.</summary>
		/// <param name="disposing">Passed internally in some cases. Do not use unless you know what you are doing.</param>
		protected virtual void Dispose (bool disposing) {
			// Child shapes and bags are disposed only on an explicit Dispose. When called from the
			// finalizer, those objects may already have been finalized.
			if (disposing) {
				// Disposal recurses through the whole subtree.
				foreach (Shape vs in this) vs.Dispose ();
				// other disposables that don't manage their memory
				mtrlOptBag.Dispose ();
				diffuseOptBag.Dispose ();
				alphaOptBag.Dispose ();
				bumpOptBag.Dispose ();
				cubeOptBag.Dispose ();
				cubeSideOptBag.Dispose ();
			}
		}
		/// <summary>Finalizes (calls Dispose (false)) </summary>
		~Shape () { Dispose (false); }




		// Properties
		/// <summary>Get the sum polygon count of this shape without recursion</summary>
		[System.ComponentModel.ReadOnly (true)] [System.ComponentModel.DisplayName ("Polygons")]
		public int PolygonCount { get { return polyCount (false); } }
		/// <summary>This shape's label, as viewed in the layer list.</summary>
		[System.ComponentModel.DefaultValue ("(untitled)")] [System.ComponentModel.DisplayName ("Label")]
		public string Label {
			get { return properties["label"].Value.ToString (); }
			set { properties["label"].Value = value; }
		}
		/// <summary>Visibility setting of this shape.</summary>
		[System.ComponentModel.DisplayName ("Visibility")] [System.ComponentModel.DefaultValue (ShapeProperty.Visibility.Inherit)]
		public ShapeProperty.Visibility Visibility {
			get { return (ShapeProperty.Visibility)properties["visibility"].Value; }
			set {
				properties["visibility"].Value = value;
				// Presence follows the value. Inherit marks the entry as inherited, and any other
				// value marks it as present.
				if (value == ShapeProperty.Visibility.Inherit) properties["visibility"].Presence = ShapeProperty.PresenceState.Inherit;
				else properties["visibility"].Presence = ShapeProperty.PresenceState.Present;
			}
		}
		/// <summary>Shading method of this shape.</summary>
		[System.ComponentModel.DisplayName ("Method")] [System.ComponentModel.DefaultValue (PxRenderer.ShadingType.Inherit)] [System.ComponentModel.Category ("Shading")]
		public PxRenderer.ShadingType Shading {
			get { return (PxRenderer.ShadingType)properties["shading"].Value; }
			set {
				properties["shading"].Value = value;
				// Presence follows the value in the same way as for visibility.
				if (value == PxRenderer.ShadingType.Inherit) properties["shading"].Presence = ShapeProperty.PresenceState.Inherit;
				else properties["shading"].Presence = ShapeProperty.PresenceState.Present;
			}
		}
		/// <summary>Material properties of the shape.</summary>
		[System.ComponentModel.DisplayName ("Material")] [System.ComponentModel.Category ("Shading")]
		[System.ComponentModel.TypeConverter (typeof (System.ComponentModel.ExpandableObjectConverter))]
		public ShapePropertyBag MaterialOptions { get { return mtrlOptBag; } }
		/// <summary>Texture in the diffuse channel.</summary>
		[System.ComponentModel.Category ("Textures")] [System.ComponentModel.DisplayName ("Diffuse")]
		[System.ComponentModel.TypeConverter (typeof (System.ComponentModel.ExpandableObjectConverter))]
		public ShapePropertyBag DiffuseMapOptions { get { return diffuseOptBag; } }
		/// <summary>Transparency texture.</summary>
		[System.ComponentModel.Category ("Textures")] [System.ComponentModel.DisplayName ("Alpha")]
		[System.ComponentModel.TypeConverter (typeof (System.ComponentModel.ExpandableObjectConverter))]
		public ShapePropertyBag AlphaMapOptions { get { return alphaOptBag; } }
		/// <summary>Texture in the bump channel.</summary>
		[System.ComponentModel.Category ("Textures")] [System.ComponentModel.DisplayName ("Bump")]
		[System.ComponentModel.TypeConverter (typeof (System.ComponentModel.ExpandableObjectConverter))]
		public ShapePropertyBag BumpMapOptions { get { return bumpOptBag; } }
		/// <summary>Options for an environment texture.</summary>
		[System.ComponentModel.DisplayName ("Environment")] [System.ComponentModel.Category ("Textures")]
		[System.ComponentModel.TypeConverter (typeof (System.ComponentModel.ExpandableObjectConverter))]
		public ShapePropertyBag CubeMapOptions { get { return cubeOptBag; } }




		/// <summary>Using shape properties to keep transforms, bitmap maps etc; this function initializes the properties.
		/// A child class can redefine this function and initialize more properties needed for the function.</summary>
		protected virtual void initProperties () {
			// Both delegates are bound to this instance and dispatch virtually, so derived
			// overrides of getProperty and setProperty also serve the bags built here.
			EditProperty dlgGet = this.getProperty;
			EditProperty dlgSet = this.setProperty;

			// The main bag is built first because each option bag wraps one of its entries.
			properties = new ShapePropertyBag (dlgGet, dlgSet);
			// The default label matches the DefaultValue on Label, so the grid shows it as
			// unchanged.
			properties.add (new ShapeProperty ("label", "(untitled)", false, ShapeProperty.PresenceState.Present));
			properties.add (new ShapeProperty ("visibility", ShapeProperty.Visibility.Inherit, false, ShapeProperty.PresenceState.Inherit));
			properties.add (new ShapeProperty ("shading", PxRenderer.ShadingType.Inherit, false, ShapeProperty.PresenceState.Inherit));

			ShapeProperty xsp;
			// The material starts as inherited, so the default colour matters only when presence
			// is switched to present.
			properties.add (xsp = new ShapeProperty ("material", new Material (Color.RoyalBlue), false, ShapeProperty.PresenceState.Inherit));
			mtrlOptBag = new ShapePropertyBag (dlgGet, dlgSet, xsp);
			mtrlOptBag.add (new ShapeProperty ("material_presence", "Presence", typeof (ShapeProperty.PresenceState)));
			mtrlOptBag.add (new ShapeProperty ("material_preset", "Preset", typeof (Materials.MaterialPreset)));
			mtrlOptBag.add (new ShapeProperty ("material_ambient", "Ambient", typeof (Color)));
			mtrlOptBag.add (new ShapeProperty ("material_diffuse", "Diffuse", typeof (Color)));
			mtrlOptBag.add (new ShapeProperty ("material_specular", "Specular", typeof (Color)));
			mtrlOptBag.add (new ShapeProperty ("material_shinyness", "Shinyness", typeof (int)));
			mtrlOptBag.add (new ShapeProperty ("material_alpha", "Alpha", typeof (byte)));

			properties.add (xsp = new ShapeProperty ("diffusemap", null, false, ShapeProperty.PresenceState.Inherit));
			diffuseOptBag = new ShapePropertyBag (dlgGet, dlgSet, xsp);
			diffuseOptBag.add (new ShapeProperty ("diffusemap_presence", "Presence", typeof (ShapeProperty.PresenceState)));
			// RefreshProperties.All makes the grid re-read the whole bag after the image changes,
			// because that change switches the read-only state of the filtering and tiling
			// entries.
			diffuseOptBag.add (new ShapeProperty ("diffusemap_img", "Image", typeof (Bitmap), false,
					new System.ComponentModel.RefreshPropertiesAttribute (System.ComponentModel.RefreshProperties.All)));
			diffuseOptBag.add (new ShapeProperty ("diffusemap_filtering", "Filtering", typeof (Map.FilterMode), true));
			diffuseOptBag.add (new ShapeProperty ("diffusemap_xtile", "X-tiling", typeof (int), true));
			diffuseOptBag.add (new ShapeProperty ("diffusemap_ytile", "Y-tiling", typeof (int), true));

			properties.add (xsp = new ShapeProperty ("alphamap", null, false, ShapeProperty.PresenceState.Inherit));
			alphaOptBag = new ShapePropertyBag (dlgGet, dlgSet, xsp);
			alphaOptBag.add (new ShapeProperty ("alphamap_presence", "Presence", typeof (ShapeProperty.PresenceState)));
			alphaOptBag.add (new ShapeProperty ("alphamap_img", "Image", typeof (Bitmap), false,
					new System.ComponentModel.RefreshPropertiesAttribute (System.ComponentModel.RefreshProperties.All)));
			alphaOptBag.add (new ShapeProperty ("alphamap_filtering", "Filtering", typeof (Map.FilterMode), true));
			alphaOptBag.add (new ShapeProperty ("alphamap_xtile", "X-tiling", typeof (int), true));
			alphaOptBag.add (new ShapeProperty ("alphamap_ytile", "Y-tiling", typeof (int), true));

			properties.add (xsp = new ShapeProperty ("bumpmap", null, false, ShapeProperty.PresenceState.Inherit));
			bumpOptBag = new ShapePropertyBag (dlgGet, dlgSet, xsp);
			bumpOptBag.add (new ShapeProperty ("bumpmap_presence", "Presence", typeof (ShapeProperty.PresenceState)));
			bumpOptBag.add (new ShapeProperty ("bumpmap_img", "Image", typeof (Bitmap), false,
					new System.ComponentModel.RefreshPropertiesAttribute (System.ComponentModel.RefreshProperties.All)));
			bumpOptBag.add (new ShapeProperty ("bumpmap_filtering", "Filtering", typeof (Map.FilterMode), true));
			bumpOptBag.add (new ShapeProperty ("bumpmap_xtile", "X-tiling", typeof (int), true));
			bumpOptBag.add (new ShapeProperty ("bumpmap_ytile", "Y-tiling", typeof (int), true));

			// cubemaps
			properties.add (xsp = new ShapeProperty ("cubemap", null, false, ShapeProperty.PresenceState.Inherit));
			cubeOptBag = new ShapePropertyBag (dlgGet, dlgSet, xsp);
			cubeSideOptBag = new CubeSidePropertyBag (dlgGet, dlgSet);
			cubeOptBag.add (new ShapeProperty ("cubemap_presence", "Presence", typeof (ShapeProperty.PresenceState)));
			cubeOptBag.add (new ShapeProperty ("cubemap_sides", "Sides", cubeSideOptBag, null, typeof (CubeSidePropertyBag), ShapeProperty.PresenceState.None,
				false, new System.ComponentModel.TypeConverterAttribute (typeof (System.ComponentModel.ExpandableObjectConverter))));
			cubeOptBag["cubemap_sides"].Value = new CubeSidePropertyBag (dlgGet, dlgSet);
			cubeOptBag.add (new ShapeProperty ("cubemap_filtering", "Filtering", typeof (Map.FilterMode), true));
			cubeOptBag.add (new ShapeProperty ("cubemap_xtile", "X-tiling", typeof (int), true));
			cubeOptBag.add (new ShapeProperty ("cubemap_ytile", "Y-tiling", typeof (int), true));
		}


		/// <summary>Get any shape property, including ones in bags. Reimplement in children classes for custom support.</summary>
		protected virtual void getProperty (PropertyEventArgs e) {
			// For keys not listed, e.Value is left untouched so a derived override can supply it.
			// When a map is absent, or the material has no preset (index -1), e.Value is also left
			// as it came in.
			switch (e.ShapeProperty.Key) {
				case "material_presence":		e.Value = properties["material"].Presence; break;
				case "material_preset":			ShapeProperty xsp = properties["material"];
												int presetIndex = ((Material)xsp.Value).MaterialEnumIndex;
												if (presetIndex > -1) e.Value = (Materials.MaterialPreset)presetIndex;
												break;
				case "material_ambient":		e.Value = ARGB.toColor (((Material)properties["material"].Value).Ambient); break;
				case "material_diffuse":		e.Value = ARGB.toColor (((Material)properties["material"].Value).Diffuse); break;
				case "material_specular":		e.Value = ARGB.toColor (((Material)properties["material"].Value).Specular); break;
				case "material_shinyness":		e.Value = (int)((Material)properties["material"].Value).Shinyness; break;
				case "material_alpha":			e.Value = ((Material)properties["material"].Value).Alpha; break;
				case "diffusemap_presence":		e.Value = properties["diffusemap"].Presence; break;
				case "diffusemap_img":			xsp = properties["diffusemap"]; if (xsp.Value != null) e.Value = ((DiffuseMap)xsp.Value).SourceBitmap; break;
				case "diffusemap_filtering":	xsp = properties["diffusemap"]; if (xsp.Value != null) e.Value = ((DiffuseMap)xsp.Value).Filtering; break;
				case "diffusemap_xtile":		xsp = properties["diffusemap"]; if (xsp.Value != null) e.Value = ((DiffuseMap)xsp.Value).TilingX; break;
				case "diffusemap_ytile":		xsp = properties["diffusemap"]; if (xsp.Value != null) e.Value = ((DiffuseMap)xsp.Value).TilingY; break;
				case "alphamap_presence":		e.Value = properties["alphamap"].Presence; break;
				case "alphamap_img":			xsp = properties["alphamap"]; if (xsp.Value != null) e.Value = ((AlphaMap)xsp.Value).SourceBitmap; break;
				case "alphamap_filtering":		xsp = properties["alphamap"]; if (xsp.Value != null) e.Value = ((AlphaMap)xsp.Value).Filtering; break;
				case "alphamap_xtile":			xsp = properties["alphamap"]; if (xsp.Value != null) e.Value = ((AlphaMap)xsp.Value).TilingX; break;
				case "alphamap_ytile":			xsp = properties["alphamap"]; if (xsp.Value != null) e.Value = ((AlphaMap)xsp.Value).TilingY; break;
				case "bumpmap_presence":		e.Value = properties["bumpmap"].Presence; break;
				case "bumpmap_img":				xsp = properties["bumpmap"]; if (xsp.Value != null) e.Value = ((BumpMap)xsp.Value).SourceBitmap; break;
				case "bumpmap_filtering":		xsp = properties["bumpmap"]; if (xsp.Value != null) e.Value = ((BumpMap)xsp.Value).Filtering; break;
				case "bumpmap_xtile":			xsp = properties["bumpmap"]; if (xsp.Value != null) e.Value = ((BumpMap)xsp.Value).TilingX; break;
				case "bumpmap_ytile":			xsp = properties["bumpmap"]; if (xsp.Value != null) e.Value = ((BumpMap)xsp.Value).TilingY; break;
				case "cubemap_presence":		e.Value = properties["cubemap"].Presence; break;
				// The side bag itself is returned so the grid can expand it into its six sides.
				case "cubemap_sides":			e.Value = cubeSideOptBag; break;
				case "cubemap_xpos":			xsp = cubeSideOptBag["cubemap_xpos"]; if (xsp.Value != null) e.Value = xsp.Value; break;
				case "cubemap_xneg":			xsp = cubeSideOptBag["cubemap_xneg"]; if (xsp.Value != null) e.Value = xsp.Value; break;
				case "cubemap_ypos":			xsp = cubeSideOptBag["cubemap_ypos"]; if (xsp.Value != null) e.Value = xsp.Value; break;
				case "cubemap_yneg":			xsp = cubeSideOptBag["cubemap_yneg"]; if (xsp.Value != null) e.Value = xsp.Value; break;
				case "cubemap_zpos":			xsp = cubeSideOptBag["cubemap_zpos"]; if (xsp.Value != null) e.Value = xsp.Value; break;
				case "cubemap_zneg":			xsp = cubeSideOptBag["cubemap_zneg"]; if (xsp.Value != null) e.Value = xsp.Value; break;
				case "cubemap_filtering":		xsp = properties["cubemap"]; if (xsp.Value != null) e.Value = ((CubeMap)xsp.Value).Filtering; break;
				case "cubemap_xtile":			xsp = properties["cubemap"]; if (xsp.Value != null) e.Value = ((CubeMap)xsp.Value).TilingX; break;
				case "cubemap_ytile":			xsp = properties["cubemap"]; if (xsp.Value != null) e.Value = ((CubeMap)xsp.Value).TilingY; break;
				default: return;
			}
		}
		/// <summary>Set any shape property, including ones in bags. Reimplement in children classes for custom support.</summary>
		protected virtual void setProperty (PropertyEventArgs e) {
			ShapeProperty xsp;
			switch (e.ShapeProperty.Key) {
				// A None presence is ignored for material, so the material entry keeps its last
				// presence. The map presences below accept any value.
				case "material_presence":		ShapeProperty.PresenceState presence = (ShapeProperty.PresenceState)e.Value;
												if (presence != ShapeProperty.PresenceState.None) properties["material"].Presence = presence;
												break;
				case "material_preset":			xsp = properties["material"];
												Material mtrl = (Material)xsp.Value;
												Material newMtrl = Materials.fromPreset ((Materials.MaterialPreset)e.Value);
												// A preset replaces the whole Material object but
												// keeps the current alpha, so picking a preset never
												// changes transparency. Anything still holding the
												// old Material will not see the change.
												newMtrl.Alpha = mtrl.Alpha;
												xsp.Value = newMtrl;
												break;
				case "material_ambient":		((Material)properties["material"].Value).Ambient = ARGB.fromColor ((Color)e.Value); break;
				case "material_diffuse":		((Material)properties["material"].Value).Diffuse = ARGB.fromColor ((Color)e.Value); break;
				case "material_specular":		((Material)properties["material"].Value).Specular = ARGB.fromColor ((Color)e.Value); break;
				case "material_shinyness":		((Material)properties["material"].Value).Shinyness = (int)e.Value; break;
				case "material_alpha":			((Material)properties["material"].Value).Alpha = (byte)e.Value; break;
				case "diffusemap_presence":		properties["diffusemap"].Presence = (ShapeProperty.PresenceState)e.Value; break;
				// A null image clears the map and locks the filtering and tiling entries
				// read-only. Their setters cast the map and would fail on null. A new image builds
				// a new map, so earlier filtering and tiling values are not carried over.
				case "diffusemap_img":			bool cleared = e.Value == null;
												xsp = properties["diffusemap"];
												xsp.Value = cleared ? null : new DiffuseMap (MapRegistry.register ((Image)e.Value));
												diffuseOptBag["diffusemap_filtering"].IsReadOnly =
												diffuseOptBag["diffusemap_xtile"].IsReadOnly =
												diffuseOptBag["diffusemap_ytile"].IsReadOnly = cleared;
												break;
				case "diffusemap_filtering":	((DiffuseMap)properties["diffusemap"].Value).Filtering = (Map.FilterMode)e.Value; break;
				case "diffusemap_xtile":		((DiffuseMap)properties["diffusemap"].Value).TilingX = (int)e.Value; break;
				case "diffusemap_ytile":		((DiffuseMap)properties["diffusemap"].Value).TilingY = (int)e.Value; break;
				case "alphamap_presence":		properties["alphamap"].Presence = (ShapeProperty.PresenceState)e.Value; break;
				case "alphamap_img":			cleared = e.Value == null;
												xsp = properties["alphamap"];
												xsp.Value = cleared ? null : new AlphaMap (MapRegistry.register ((Image)e.Value));
												alphaOptBag["alphamap_filtering"].IsReadOnly =
												alphaOptBag["alphamap_xtile"].IsReadOnly =
												alphaOptBag["alphamap_ytile"].IsReadOnly = cleared;
												break;
				case "alphamap_filtering":		((AlphaMap)properties["alphamap"].Value).Filtering = (Map.FilterMode)e.Value; break;
				case "alphamap_xtile":			((AlphaMap)properties["alphamap"].Value).TilingX = (int)e.Value; break;
				case "alphamap_ytile":			((AlphaMap)properties["alphamap"].Value).TilingY = (int)e.Value; break;
				case "bumpmap_presence":		properties["bumpmap"].Presence = (ShapeProperty.PresenceState)e.Value; break;
				case "bumpmap_img":				cleared = e.Value == null;
												xsp = properties["bumpmap"];
												xsp.Value = cleared ? null : new BumpMap (MapRegistry.register ((Image)e.Value));
												bumpOptBag["bumpmap_filtering"].IsReadOnly =
												bumpOptBag["bumpmap_xtile"].IsReadOnly =
												bumpOptBag["bumpmap_ytile"].IsReadOnly = cleared;
												break;
				case "bumpmap_filtering":		((BumpMap)properties["bumpmap"].Value).Filtering = (Map.FilterMode)e.Value; break;
				case "bumpmap_xtile":			((BumpMap)properties["bumpmap"].Value).TilingX = (int)e.Value; break;
				case "bumpmap_ytile":			((BumpMap)properties["bumpmap"].Value).TilingY = (int)e.Value; break;
				case "cubemap_presence":		properties["cubemap"].Presence = (ShapeProperty.PresenceState)e.Value; break;
				// Assigning the sides entry does nothing. Sides are changed only through their own
				// keys.
				case "cubemap_sides":			break;
				// The side is stored before tryYieldCubeMap runs, so the attempt sees the new
				// value.
				case "cubemap_xpos":			cubeSideOptBag["cubemap_xpos"].Value = e.Value;
												cubeSideOptBag.tryYieldCubeMap (properties, cubeOptBag); break;
				case "cubemap_xneg":			cubeSideOptBag["cubemap_xneg"].Value = e.Value;
												cubeSideOptBag.tryYieldCubeMap (properties, cubeOptBag); break;
				case "cubemap_ypos":			cubeSideOptBag["cubemap_ypos"].Value = e.Value;
												cubeSideOptBag.tryYieldCubeMap (properties, cubeOptBag); break;
				case "cubemap_yneg":			cubeSideOptBag["cubemap_yneg"].Value = e.Value;
												cubeSideOptBag.tryYieldCubeMap (properties, cubeOptBag); break;
				case "cubemap_zpos":			cubeSideOptBag["cubemap_zpos"].Value = e.Value;
												cubeSideOptBag.tryYieldCubeMap (properties, cubeOptBag); break;
				case "cubemap_zneg":			cubeSideOptBag["cubemap_zneg"].Value = e.Value;
												cubeSideOptBag.tryYieldCubeMap (properties, cubeOptBag); break;
				// This cast assumes a cube map is already present, and setting it while the map is
				// null throws.
				case "cubemap_filtering":		((CubeMap)properties["cubemap"].Value).Filtering = (Map.FilterMode)e.Value; break;
				case "cubemap_xtile":			((CubeMap)properties["cubemap"].Value).TilingX = (int)e.Value; break;
				case "cubemap_ytile":			((CubeMap)properties["cubemap"].Value).TilingY = (int)e.Value; break;
				// Unknown keys are ignored here and left for derived overrides.
				default: return;
			}
		}
	}
}
