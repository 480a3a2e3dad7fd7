/*
 * Makes a Shape that is the root of a 3D scene. Its constructor adds the camera, helper shapes for
 * axes, a bounding box, alignment and mesh design, a container for user items, and a light as
 * children. It tracks a selected item, and setting the selection moves the bounding box and
 * alignment helpers to it. preRender walks the whole tree and updates flagged shapes, while track
 * points the camera at the selected item when tracking is on. Grid-facing properties hide or lock
 * some of the base shape's options and keep the background colour in two linked forms.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;

using Vectrix3D.VxLib.Light;
using System.Drawing;

namespace Vectrix3D.VxLib
{
	public class Scene : Shape, IDisposable
	{
		public Camera camera;
        public string sceneTitle = "";
        public string sceneAuthor = "(no author)";
        /// <summary>
        /// Starts as the scene itself, and clearScene sets it back to the scene.
        /// </summary>
        Shape selectedItem;
        AxesShape axesShape;
        OBBShape obbShape;
        AlignShape alignShape;
        MeshDesigner meshDesigner;
        /// <summary>
        /// These two fields stay in step only through the BackgroundColorU and BackgroundColorC
        /// setters. Assigning either field directly would let them drift apart.
        /// </summary>
        uint bgColorU = 0x0;
        Color bgColorC = Color.Black;
        LightSource lightSource;
        private Shape sceneItems = new Shape();
        /// <summary>
        /// The camera follows the selection only while this is true.
        /// </summary>
        private bool trackItem = false;

		public Scene(Camera camera)
		{
			this.camera = camera;
            camera.iconIndex = 2;
            // This runs before the helpers are made, so the bounding box, alignment and mesh
            // design helpers all start out aimed at the scene itself.
            this.selectedItem = this;
            iconIndex = 1;
            
            axesShape = new AxesShape(new Vectorf4d(300.0f, 300.0f, 300.0f), false, true, 0xFF323232, false);
            axesShape.properties["visibility"].Value = ShapeProperty.Visibility.Visible;
            axesShape.iconIndex = 3;

            obbShape = new OBBShape(selectedItem);
            obbShape.iconIndex = 6;

            alignShape = new AlignShape(selectedItem);
            alignShape.iconIndex = 7;

            meshDesigner = new MeshDesigner(selectedItem);
            meshDesigner.iconIndex = 5;

            axesShape.fontColor = obbShape.fontColor = alignShape.fontColor = meshDesigner.fontColor = Color.DarkGray;
            // The helpers are hidden from the tree view but remain children, so updateAll still
            // reaches them.
            axesShape.visibleInTree = obbShape.visibleInTree = alignShape.visibleInTree = meshDesigner.visibleInTree = false;
            
            sceneItems.properties["label"].Value = "SceneItems";
            sceneItems.iconIndex = 1;

			// Make the light.
            lightSource = new Vectrix3D.VxLib.Light.PhongLight(new Pointf4d(0,0,300),
                                                               ARGB.fromColor(Color.White));
            lightSource.iconIndex = 4;


            // The order of these calls is the order of the children, which updateAll visits in
            // turn.
            addItem(camera);
            addItem(axesShape);
            addItem(obbShape);
            addItem(alignShape);
            addItem(sceneItems);
            addItem(meshDesigner);
            addItem(lightSource);

            // Scene shape options.
            properties["label"].Value = "Scene";
            properties["visibility"].Value = ShapeProperty.Visibility.Visible;
            properties["shading"].Value = PxRenderer.ShadingType.RendererDefault;
            properties["material"].Value = new Material(Color.RoyalBlue);
            // The material presence and backdrop presence cannot be changed from the grid, so the
            // scene always keeps its own material and background entries.
            MaterialOptions["material_presence"].IsReadOnly = true;

            // Scene backdrop options.
            DiffuseMapOptions["diffusemap_presence"].IsReadOnly = true;
		}

		#region Shape_overrides

        [DisplayName("Scene title")]
        [DefaultValue("")]
        public string Title
        {
            get { return sceneTitle; }
            set { sceneTitle = value; }
        }

        [ReadOnly(true)]
        [DisplayName("Visibility")]
        public new ShapeProperty.Visibility Visibility
        {
            get { return base.Visibility; }
        }

        [ReadOnly(true)]
        [DisplayName("Method")]
        [System.ComponentModel.Category("Shading")]
        public new PxRenderer.ShadingType Shading
        {
            get { return base.Shading; }
        }

		[DisplayName("Background texture")]
        [Category("Textures")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
		public new ShapePropertyBag DiffuseMapOptions
		{
			get { return base.DiffuseMapOptions; }
		}

		[Browsable(false)]
        public new ShapePropertyBag AlphaMapOptions
		{
            get { return null; }
		}

		[Browsable(false)]
        public new ShapePropertyBag BumpMapOptions
		{
            get { return null; }
		}

		[Browsable(false)]
		public new ShapePropertyBag CubeMapOptions
		{
            get { return null; }
		}
		#endregion

		[Browsable(false)]
		public Shape Items
		{ get { return sceneItems; } }

        [Browsable(false)]
        public Shape SelectedItem
        {
            get { return selectedItem; }
            // Only the alignment and bounding box helpers follow the selection; the mesh designer
            // keeps the target it was built with.
            set
            {
                selectedItem = value;
                alignShape.TargetShape = selectedItem;
                obbShape.TargetShape = selectedItem;
            }
        }

        [Browsable(false)]
        public MeshDesigner MeshDesignTool
        { get { return meshDesigner; } }

        [DisplayName("Coordinate axes")]
        [DefaultValue(ShapeProperty.Visibility.Invisible)]
        public ShapeProperty.Visibility DisplayAxisSet
        {
            // This reads and writes the axes shape's own property. The constructor sets it to
            // Visible, so that is the first value returned.
            get { return (ShapeProperty.Visibility)axesShape.properties["visibility"].Value; }
            set { axesShape.properties["visibility"].Value = value; }
        }

        [Browsable(false)]
        public LightSource LightSource
        {
            get { return lightSource; }
            set { lightSource = value; }
        }
        
        [Browsable(false)]
        public uint BackgroundColorU
        {
            get { return bgColorU; }
            // Each colour setter also converts and stores the other form.
            set
            {
                bgColorU = value;
                bgColorC = ARGB.toColor(value);
            }
        }

        [DisplayName("Background color")]
        public Color BackgroundColorC
        {
            get { return bgColorC; }
            set
            {
                bgColorC = value;
                bgColorU = ARGB.fromColor(value);
            }
        }

        [DisplayName("Track item")]
        [DefaultValue(true)]
        public bool TrackItem
        {
            get { return trackItem; }
            set { trackItem = value; }
        }

        public void preRender()
        {
            // Starting at the scene updates every descendant, but the scene itself is not checked.
            updateAll(this);    // Recursive.
        }

        void updateAll(Shape shape)
        {
            // Order is depth first, and each shape is updated before its own children, so
            // recursion goes as deep as the tree.
            foreach (Shape s in shape)
            {
                if (s.needUpdate)
                    s.update();
                updateAll(s);   // Recursive.
            }
        }

        public void track()
        {
            track(selectedItem);
        }

        public void track(Shape shape)
        {
            // The offset of the global transform is the shape's world position, which becomes the
            // camera's look-at point.
            if (trackItem)
                camera.LookAt = shape.GlobalTransform.getOffset();
        }
        
        public void clearScene()
        {
            // Only user items are removed; the camera, helpers and light stay. Going through the
            // SelectedItem setter points the helpers back at the scene.
            sceneItems.clearItems();
            SelectedItem = this;
        }
	}
}
