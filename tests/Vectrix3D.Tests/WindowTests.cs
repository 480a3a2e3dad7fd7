/*
 * Drives the full Vx3dDisplay window and its dialogs the way a user would. Helpers open the window
 * and pump the message loop, click menu paths by their visible text, find controls by name, feed
 * synthetic drags straight into the picture box's mouse handlers, and sample pixels of the
 * rendered display bitmap. The tests then check scene state, tree and property grid selection, and
 * pixel colours after each action. Tests in the assembly run one at a time, because they all pump
 * the same message loop and search Application.OpenForms.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Vectrix3D.VxLib;
using Vectrix3D.VxLib.Light;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Vectrix3D.Tests
{
    public class WindowTests
    {
        internal static Vx3dDisplay open()
        {
            Vx3dDisplay window = new Vx3dDisplay();
            // DoEvents runs pending messages, such as loading and painting, before the caller
            // reads the window's state or pixels.
            window.Show();
            Application.DoEvents();
            return window;
        }

        /// <summary>
        /// Each path entry must match a menu item's Text exactly at its own level, and First throws
        /// if any step is missing. An empty path leaves item null, so PerformClick then throws.
        /// </summary>
        internal static void click(Form form, params string[] path)
        {
            ToolStripItemCollection items = form.MainMenuStrip.Items;
            ToolStripMenuItem item = null;
            foreach (string text in path)
            {
                item = items.OfType<ToolStripMenuItem>().First(i => i.Text == text);
                items = item.DropDownItems;
            }
            item.PerformClick();
            Application.DoEvents();
        }

        internal static T find<T>(Control parent, string name) where T : Control
        {
            // The search covers nested controls. Indexing the first match throws when no control
            // has that name.
            return (T)parent.Controls.Find(name, true)[0];
        }

        internal static void drag(Vx3dDisplay window, MouseButtons button, int x1, int y1, int x2, int y2)
        {
            // The handlers are called directly with a null sender. Four intermediate moves use
            // integer steps, and the last one lands exactly on the end point. For example, going
            // from x 100 to 300 yields 150, 200, 250 and 300.
            window.picDisplay_MouseDown(null, new MouseEventArgs(button, 1, x1, y1, 0));
            for (int i = 1; i <= 4; i++)
                window.picDisplay_MouseMove(null, new MouseEventArgs(button, 0, x1 + i * (x2 - x1) / 4, y1 + i * (y2 - y1) / 4, 0));
            window.picDisplay_MouseUp(null, new MouseEventArgs(button, 1, x2, y2, 0));
        }

        internal static Color centre(Vx3dDisplay window)
        {
            // This pixel lies near the middle of the 404 × 330 frame that the wireframe test
            // rebuilds.
            return window.display.GetPixel(202, 164);
        }

        [Fact]
        public void StartShowsMickeyShadedOnTheBackground()
        {
            using (Vx3dDisplay window = open())
            {
                Color c = centre(window);
                // In the start scene the model is shaded blue at the centre, while a corner pixel
                // shows the black background.
                Assert.True(c.B > 100 && c.B > c.R, c.ToString());
                Assert.Equal(Color.Black.ToArgb(), window.display.GetPixel(5, 5).ToArgb());
                Assert.Same(window.scene.Items[0], window.treeScene.SelectedNode.Tag);
                Assert.Equal("Mickey", window.scene.SelectedItem.Label);
            }
        }

        [Fact]
        public void DragsMoveTheCameraOrTheSelectedItemAsTheTrackingModeSays()
        {
            using (Vx3dDisplay window = open())
            {
                Camera camera = window.scene.camera;
                Shape mickey = window.scene.SelectedItem;
                window.pxRenderer.DefaultShader = PxRenderer.ShadingType.Wireframe;

                Pointf4d before = camera.Position.clone();
                float distance = camera.distanceToObject;
                drag(window, MouseButtons.Left, 100, 100, 300, 200);
                Assert.NotEqual(before.x, camera.Position.x);
                // A left drag in the default mode orbits the camera, moving its position while
                // keeping its distance to the object.
                Assert.Equal(distance, camera.distanceToObject, 1);
                drag(window, MouseButtons.Right, 100, 100, 100, 150);
                // A 50-pixel downward right drag multiplies the distance by exactly 1.5.
                Assert.Equal(distance * 1.5f, camera.distanceToObject, 1);

                click(window, "Tracking", "LookAt");
                Pointf4d lookAt = camera.LookAt.clone();
                drag(window, MouseButtons.Left, 100, 100, 150, 100);
                Assert.NotEqual(lookAt.x, camera.LookAt.x);

                foreach (string mode in new[] { "Translate", "Scale", "Rotate" })
                {
                    click(window, "Tracking", mode);
                    Matrixf4d transform = mickey.Transform;
                    before = camera.Position.clone();
                    drag(window, MouseButtons.Left, 100, 100, 140, 130);
                    // The check passes if at least one of the 16 matrix entries differs after the
                    // drag. The camera position must stay put, because the drag moves the item
                    // instead.
                    Assert.False(Enumerable.Range(0, 16).All(k => transform[k / 4, k % 4] == mickey.Transform[k / 4, k % 4]), mode);
                    Assert.Equal(before.x, camera.Position.x);
                }
            }
        }

        [Fact]
        public void SelectingANodeMovesTheBoxAndTheAlignerAndTrackItemLooksAtIt()
        {
            using (Vx3dDisplay window = open())
            {
                Scene scene = window.scene;
                Shape ear = scene.Items[0][0];
                scene.TrackItem = true;
                // The second child of the root is SceneItems, as the tree listing below confirms.
                // Under it comes Mickey, and under Mickey its first child, which is the ear.
                window.treeScene.SelectedNode = window.treeScene.Nodes[0].Nodes[1].Nodes[0].Nodes[0];

                Assert.Same(ear, scene.SelectedItem);
                Assert.Same(ear, window.grid.SelectedObject);
                Pointf4d offset = ear.GlobalTransform.getOffset();
                // With TrackItem on, selecting a node points the camera's look-at at the item's
                // global offset in x and y.
                Assert.Equal(offset.x, scene.camera.LookAt.x);
                Assert.Equal(offset.y, scene.camera.LookAt.y);
                Color c = centre(window);
                Assert.True(c.B > c.R, "the ear is drawn where the camera looks");

                // the aligner's vertical segment ends at the selected item
                AlignShape aligner = (AlignShape)scene.Cast<Shape>().First(s => s is AlignShape);
                // The aligner's second child is the vertical segment, and its first vertex carries
                // the selected item's height.
                Assert.Equal(offset.y, aligner[1].Vertices[0].y);

                // the box hugs a shape whose points all lie away from the origin
                Shape quad = new QuadShape(150, 1, 1).applyTransform(Matrixf4d.translation(-300, 200, 0));
                scene.Items.addItem(quad);
                scene.SelectedItem = quad;
                scene.preRender();
                OBBShape box = (OBBShape)scene.Cast<Shape>().First(s => s is OBBShape);
                // Every box corner must lie past x -200 and y 100, so the box bounds the shape
                // itself rather than a region stretched to include the origin.
                Assert.True(box.Vertices.All(v => v.x < -200 && v.y > 100), "the box reaches back to the origin");
                // Removing the quad and reselecting the ear restores the scene before the tree is
                // inspected.
                scene.Items.removeItem(quad);
                scene.SelectedItem = ear;

                // the tree leaves out what is not meant to be seen in it
                Assert.Equal(new[] { "Camera", "SceneItems", "PointLight" },
                    window.treeScene.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
            }
        }

        [Fact]
        public void NewItemAddsTheChosenShapeToTheScene()
        {
            using (Vx3dDisplay window = open())
            {
                Timer timer = new Timer { Interval = 50 };
                // The menu click opens the dialog while the click is still running, so this timer
                // answers it. The timer polls every 50 ms until a visible NewItemDialog exists,
                // then stops first so it cannot fire twice. After that it picks Cube and presses
                // OK.
                timer.Tick += delegate
                {
                    NewItemDialog dialog = Application.OpenForms.OfType<NewItemDialog>().FirstOrDefault(d => d.Visible);
                    if (dialog == null)
                        return;
                    timer.Stop();
                    TreeView tree = find<TreeView>(dialog, "treeNewShape");
                    tree.SelectedNode = tree.Nodes[1].Nodes[0]; // Cube
                    find<Button>(dialog, "btnOk").PerformClick();
                };
                Color before = centre(window);
                timer.Start();
                click(window, "Edit", "New item...");

                // The new shape is appended after Mickey, selected, and drawn, which changes the
                // centre pixel.
                Assert.Equal(2, window.scene.Items.countItems());
                Assert.IsType<CubeShape>(window.scene.Items[1]);
                Assert.Same(window.scene.Items[1], window.scene.SelectedItem);
                Assert.NotEqual(before, centre(window));
            }
        }

        [Fact]
        public void NewItemDialogOffersFifteenShapesInTheirResolutionsAndDoubleSided()
        {
            using (NewItemDialog dialog = new NewItemDialog())
            {
                dialog.Show();
                TreeView tree = find<TreeView>(dialog, "treeNewShape");
                TreeNode[] entries = tree.Nodes.Cast<TreeNode>()
                    .SelectMany(n => n.Nodes.Count > 0 ? n.Nodes.Cast<TreeNode>() : new[] { n }).ToArray();
                Assert.Equal(15, entries.Length);
                foreach (TreeNode entry in entries)
                {
                    tree.SelectedNode = entry;
                    Assert.True(find<Button>(dialog, "btnOk").Enabled, entry.Text);
                    // Every entry enables OK, and only "Empty container" yields a shape with no
                    // polygons.
                    Assert.Equal(entry.Text == "Empty container", dialog.Shape.polyCount(true) == 0);
                }

                // the rigid cone's cap closes its base instead of cutting through its middle
                tree.SelectedNode = entries.First(e => e.Text == "Rigid Cone");
                // Each vertex must lie inside a cone with its apex at y 75 whose radius grows by 1
                // for every 1.5 units of descent. At y 0 the limit is 50, and the 0.01 term
                // absorbs float error.
                Assert.True(dialog.Shape.Vertices.All(v => Math.Sqrt(v.x * v.x + v.z * v.z) <= (75 - v.y) / 1.5f + 0.01f));

                tree.SelectedNode = entries[0]; // Quad, 1 x 1
                Assert.Equal(2, dialog.Shape.polyCount(true));
                find<RadioButton>(dialog, "rbtnCust").Checked = true;
                find<NumericUpDown>(dialog, "numCustX").Value = 4;
                // A custom X of 4 on a 1-high quad gives 4 cells of 2 triangles each, so 8.
                // Double-siding doubles that to 16.
                Assert.Equal(8, dialog.Shape.polyCount(true));
                find<CheckBox>(dialog, "chkDblSide").Checked = true;
                Assert.Equal(16, dialog.Shape.polyCount(true));
                find<RadioButton>(dialog, "rbtnDef").Checked = true;
                // The default 1 × 1 quad's 2 triangles are doubled by the double-sided box, which
                // is still checked, giving 4.
                Assert.Equal(4, dialog.Shape.polyCount(true));
            }
        }

        [Fact]
        public void AnImageSetInTheGridIsDrawnAtOnce()
        {
            using (Vx3dDisplay window = open())
            {
                Color before = centre(window);
                // The image is set through the property descriptor, as the grid would do it,
                // rather than by assigning the property. The all-yellow checker makes the centre
                // pixel exactly yellow.
                PropertyDescriptor image = TypeDescriptor.GetProperties(window.scene.SelectedItem.DiffuseMapOptions)["diffusemap_img"];
                image.SetValue(window.scene.SelectedItem.DiffuseMapOptions, Draw.checker(Color.Yellow, Color.Yellow));
                Assert.Equal(Color.Yellow.ToArgb(), centre(window).ToArgb());
                Assert.NotEqual(before, centre(window));
            }
        }

        /// <summary>Sets a row of the window's grid the way the grid's edit box does, with the typed text.</summary>
        private static void type(Vx3dDisplay window, string label, string text)
        {
            GridItem item = window.grid.SelectedGridItem;
            // The climb reaches the grid's root item so that the label search covers every row,
            // not just the selected one.
            while (item.Parent != null)
                item = item.Parent;
            item = rows(item).First(i => i.Label == label);
            // GetMethod without binding flags finds only public methods, so the runtime grid item
            // type must expose a public SetValue(object, ref string). If it does not, GetMethod
            // returns null and Invoke throws. The by-ref string slot receives null.
            item.GetType().GetMethod("SetValue", new[] { typeof(object), typeof(string).MakeByRefType() })
                .Invoke(item, new object[] { text, null });
        }

        private static System.Collections.Generic.IEnumerable<GridItem> rows(GridItem item)
        {
            // This lists the item itself first and then each row beneath it, depth first.
            return new[] { item }.Concat(item.GridItems.Cast<GridItem>().SelectMany(rows));
        }

        [Fact]
        public void AValueTypedIntoTheGridIsDrawnAtOnceEvenWhenItReadsBackOtherwise()
        {
            using (Vx3dDisplay window = open())
            {
                // The third child of the root is the point light.
                window.treeScene.SelectedNode = window.treeScene.Nodes[0].Nodes[2];
                PhongLight light = (PhongLight)window.grid.SelectedObject;
                Color lit = centre(window);
                type(window, "Intensity", "20");
                // The typed 20 does not read back as 20, yet the centre must still dim below half,
                // so the redraw follows the edit rather than the value read back.
                Assert.NotEqual(20f, light.DecIntensity);
                Assert.True(centre(window).B < lit.B / 2, centre(window) + " " + lit);

                type(window, "Intensity", "100");
                type(window, "Half-life distance", "100");
                Color decayed = centre(window);
                type(window, "Half-life distance", "-5");
                // A negative half-life reads back as infinity, meaning no decay, so the centre
                // becomes brighter than the 100-unit decayed frame.
                Assert.Equal(float.PositiveInfinity, light.HalfLifeDistance);
                Assert.True(centre(window).B > decayed.B, centre(window) + " " + decayed);
            }
        }

        [Fact]
        public void CutThenPasteRestoresTheItemAndCopyPastesAnother()
        {
            using (Vx3dDisplay window = open())
            {
                Scene scene = window.scene;
                click(window, "Edit", "Cut");
                Assert.Equal(0, scene.Items.countItems());
                // With the item gone, the blue pixels left come only from the axis and stay under
                // 500.
                Assert.True(count(window.display, Color.RoyalBlue) < 500, "only the blue axis is left");

                click(window, "Edit", "Paste");
                Assert.Equal(1, scene.Items.countItems());
                Assert.Equal("Mickey", scene.SelectedItem.Label);

                click(window, "Edit", "Copy");
                click(window, "Edit", "Paste");
                Assert.Equal(2, scene.Items.countItems());
                // Copy then paste adds a second, distinct item and selects the newly pasted one.
                Assert.NotSame(scene.Items[0], scene.Items[1]);
                Assert.Same(scene.Items[1], scene.SelectedItem);

                // the camera is not the scene's to lose
                window.treeScene.SelectedNode = window.treeScene.Nodes[0].Nodes[0];
                click(window, "Edit", "Cut");
                // Cutting with the camera node selected leaves the camera in the scene.
                Assert.Contains(scene.camera, scene.Cast<Shape>());
            }
        }

        [Fact]
        public void NewSceneEmptiesItAndHelloWorldResetsIt()
        {
            using (Vx3dDisplay window = open())
            {
                click(window, "File", "New scene");
                Assert.Equal(0, window.scene.Items.countItems());
                // With no items left, the scene itself becomes the selection.
                Assert.Same(window.scene, window.scene.SelectedItem);
                Assert.True(count(window.display, Color.RoyalBlue) < 500, "only the blue axis is left");

                click(window, "File", "Hello 3D-world");
                Assert.Equal(1, window.scene.Items.countItems());
                // The reset scene holds one item with two children, drawn with over 1000 blue
                // pixels, and the window title names the scene.
                Assert.Equal(2, window.scene.Items[0].countItems());
                Assert.True(count(window.display, Color.RoyalBlue) > 1000);
                Assert.Equal("Vectrix3D - Hello 3D-world", window.Text);
            }
        }

        [Fact]
        public void RendererMenuChangesTheShadingDepthCueAndRenderer()
        {
            using (Vx3dDisplay window = open())
            {
                Color gouraud = centre(window);
                click(window, "Renderer", "Default shading", "Flat");
                Assert.Equal(PxRenderer.ShadingType.Flat, window.pxRenderer.DefaultShader);
                click(window, "Renderer", "Default shading", "Wireframe");
                Color wire = centre(window);
                Assert.NotEqual(gouraud, wire);

                click(window, "Renderer", "Depth cue");
                Assert.True(window.pxRenderer.DepthFogEnabled);

                click(window, "Renderer", "Wireframe renderer");
                // The wireframe renderer draws no yellow until normals are switched on, after
                // which more than 100 yellow pixels appear.
                Assert.Equal(0, count(window.display, Color.Yellow));
                click(window, "Renderer", "Render normals");
                Assert.True(count(window.display, Color.Yellow) > 100);
            }
        }

        [Fact]
        public void EachWireframeFrameStartsFromTheBlackBackground()
        {
            using (Vx3dDisplay window = open())
            {
                click(window, "Renderer", "Wireframe renderer");
                drag(window, MouseButtons.Left, 100, 100, 300, 200);

                // This builds a fresh bitmap of the same size and renders the current scene into
                // it with a new WfRenderer. If any pixel differs, the window's frame kept
                // something from before the drag.
                Bitmap fresh = new Bitmap(404, 330, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                new WfRenderer(new VxLib.Bitmapping.QuickMap24(ref fresh)).renderScene(window.scene);
                for (int x = 0; x < fresh.Width; x++)
                    for (int y = 0; y < fresh.Height; y++)
                        Assert.Equal(fresh.GetPixel(x, y), window.display.GetPixel(x, y));
            }
        }

        /// <summary>Pixels of the colour's hue family: yellow exactly, blue as the scene's shaded blue.</summary>
        internal static int count(Bitmap bmp, Color colour)
        {
            int n = 0;
            for (int x = 0; x < bmp.Width; x++)
                for (int y = 0; y < bmp.Height; y++)
                {
                    Color c = bmp.GetPixel(x, y);
                    // Yellow must match exactly. Any other colour counts as the scene's blue when
                    // B exceeds 60, exceeds twice R, and exceeds G. For example, (20, 40, 120)
                    // counts, while (70, 40, 120) does not, since 120 is not above 140.
                    if (colour == Color.Yellow ? c.ToArgb() == colour.ToArgb() : c.B > 60 && c.B > 2 * c.R && c.B > c.G)
                        n++;
                }
            return n;
        }

        [Fact]
        public void MeshDesignerStepsSelectsColoursAndMovesVertices()
        {
            using (Vx3dDisplay window = open())
            {
                Shape mickey = window.scene.SelectedItem;
                click(window, "Tools", "Mesh designer...");
                MeshDesignTool tool = Application.OpenForms.OfType<MeshDesignTool>().Single();
                MeshDesigner md = window.scene.MeshDesignTool;
                Assert.True(md.IsActive);

                find<Button>(tool, "btnRight").PerformClick();
                find<Button>(tool, "btnFastRight").PerformClick();
                // One right step moves by 1 and one fast step by 10, so from 0 the index reaches
                // 11, and one left step brings it back to 10.
                Assert.Equal(11, md.getCurrentIndex());
                find<Button>(tool, "btnLeft").PerformClick();
                Assert.Equal(10, md.getCurrentIndex());
                find<Button>(tool, "btnSelect").PerformClick();
                // Selecting point 10 selects only the point at the current index.
                Assert.Equal("1/245 selected.", find<Label>(tool, "lblSelectedRange").Text);

                Vertex v = md.getSelectedPoints()[0];
                Assert.Same(mickey.CoreVertices[10], v);
                find<Button>(tool, "btnDiffuseCol").BackColor = Color.Red;
                find<NumericUpDown>(tool, "numAlpha").Value = 128;
                find<Button>(tool, "btnAssign").PerformClick();
                // Assign applies the button's back colour with the chosen alpha to every selected
                // vertex.
                Assert.Equal(ARGB.setAlpha(ARGB.fromColor(Color.Red), (byte)128), v.color);

                click(window, "Tracking", "TranslatePoint");
                float y = v.y;
                drag(window, MouseButtons.Right, 100, 100, 100, 80);
                // In TranslatePoint mode, a 20-pixel upward right drag raises the selected
                // vertex's y by 40.
                Assert.Equal(y + 40, v.y, 3);

                find<ComboBox>(tool, "cmbSubset").SelectedIndex = 1;
                find<Button>(tool, "btnSelect").PerformClick();
                // Subset index 1 selects four points at once, and Deselect all clears them.
                Assert.Equal("4/245 selected.", find<Label>(tool, "lblSelectedRange").Text);
                find<Button>(tool, "btnDeselectAll").PerformClick();
                Assert.Empty(md.getSelectedPoints());

                // Mickey has more faces than vertices: the slider reaches the faces past the last vertex
                for (int i = 0; i < 20; i++)
                    find<Button>(tool, "btnFastRight").PerformClick();
                Assert.Equal(200, find<TrackBar>(tool, "trcIterate").Value);
                Assert.True(200 > mickey.CoreVertices.Count);

                // Closing the tool form deactivates the designer.
                tool.Close();
                Assert.False(md.IsActive);
            }
        }
    }
}
