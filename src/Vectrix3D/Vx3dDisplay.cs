/*
 * Runs the main window, which draws a Hello3dWorld scene into one 24-bit bitmap shown in a picture
 * box, and keeps a scene tree and property grid in step with that scene. Every change, whether a
 * mouse drag, a menu choice, a grid edit or a tree selection, ends in render(), which clears the
 * log, calls scene.track(), draws through the current renderer and repaints. Edits that change the
 * scene's structure (new scene, new item, cut, paste) set scene.SelectedItem and call updateTree
 * instead. Setting the tree's SelectedNode there raises AfterSelect, which binds the grid to the
 * item and renders. Both renderers draw through the same QuickMap24 over the one display bitmap.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

using Vectrix3D.VxLib;
using Vectrix3D.VxLib.Bitmapping;

namespace Vectrix3D
{
	/// <summary>
	/// The main window: draws the scene, and joins the mouse tracker, the scene tree,
	/// the property grid, the dialogs and the clipboard to it.
	/// </summary>
	public class Vx3dDisplay : Form
	{
		internal Hello3dWorld scene;
		internal Bitmap display;
		private QuickMap24 quickMap;
		internal PxRenderer pxRenderer;
		private WfRenderer wfRenderer;
		/// <summary>
		/// The renderer in use, either pxRenderer or wfRenderer; the Wireframe renderer menu item
		/// swaps it.
		/// </summary>
		private Renderer renderer;
		private Tracker3d tracker;
		private NewItemDialog newItemDialog;

		private MenuStrip mnuMain;
		private ToolStripMenuItem mnuTracking;
		private ToolStripMenuItem mnuShading;
		private PictureBox picDisplay;
		private TextBox txtLog;
		internal TreeView treeScene;
		internal PropertyGrid grid;

		public Vx3dDisplay()
		{
			InitializeComponent();

			scene = new Hello3dWorld();
			// the camera's viewspace is 398 x 323, centred; the shaders' lines reach two pixels beyond it
			display = new Bitmap(404, 330, PixelFormat.Format24bppRgb);
			// The map is built once over the display bitmap and shared by both renderers, so
			// either one draws into the image the picture box shows.
			quickMap = new QuickMap24(ref display);
			pxRenderer = new PxRenderer(quickMap, txtLog);
			wfRenderer = new WfRenderer(quickMap);
			renderer = pxRenderer;
			tracker = new Tracker3d(scene);
			newItemDialog = new NewItemDialog();
			// The box shows the bitmap object itself, so after a draw render() only has to call
			// Refresh.
			picDisplay.Image = display;

			updateTree();
		}


		/// <summary>
		/// scene.track() runs before the renderer draws, and Refresh comes last so the box repaints
		/// after the bitmap has been drawn.
		/// </summary>
		private void render()
		{
			txtLog.Clear();
			scene.track();
			renderer.renderScene(scene);
			picDisplay.Refresh();
		}


		#region Scene tree
		/// <summary>Rebuilds the tree and selects the scene's selected item in it.</summary>
		private void updateTree()
		{
			Text = "Vectrix3D - " + scene.Title;
			// Mono's tree selects its first node by itself while it is rebuilt
			Shape selected = scene.SelectedItem;
			treeScene.BeginUpdate();
			treeScene.Nodes.Clear();
			treeScene.Nodes.Add(createNode(scene));
			treeScene.ExpandAll();
			treeScene.EndUpdate();
			// Falls back to the root node when the saved item has no node, for example when it or
			// an ancestor is hidden from the tree.
			treeScene.SelectedNode = findNode(treeScene.Nodes, selected) ?? treeScene.Nodes[0];
		}

		/// <summary>
		/// Recursive; the Tag keeps the Shape so findNode, refreshLabels and AfterSelect can map a
		/// node back to it. A child with visibleInTree false is left out with its whole subtree.
		/// </summary>
		private TreeNode createNode(Shape shape)
		{
			TreeNode node = new TreeNode(shape.Label);
			node.Tag = shape;
			node.ForeColor = shape.fontColor;
			foreach (Shape child in shape)
				if (child.visibleInTree)
					node.Nodes.Add(createNode(child));
			return node;
		}

		/// <summary>
		/// Depth first, comparing Tags by reference; returns the first node that matches, or null
		/// when none does.
		/// </summary>
		private TreeNode findNode(TreeNodeCollection nodes, Shape shape)
		{
			foreach (TreeNode node in nodes)
			{
				TreeNode found = node.Tag == shape ? node : findNode(node.Nodes, shape);
				if (found != null)
					return found;
			}
			return null;
		}

		/// <summary>
		/// Updates only the texts, leaving the tree's structure and selection as they are; the cast
		/// relies on createNode having tagged every node with a Shape.
		/// </summary>
		private void refreshLabels(TreeNodeCollection nodes)
		{
			foreach (TreeNode node in nodes)
			{
				node.Text = ((Shape)node.Tag).Label;
				refreshLabels(node.Nodes);
			}
		}

		/// <summary>
		/// The grid's handlers are unhooked from the old object before the selection changes and
		/// hooked onto the new one afterwards, so handlers never build up on objects that are no
		/// longer shown.
		/// </summary>
		private void treeScene_AfterSelect(object sender, TreeViewEventArgs e)
		{
			watchGrid(false);
			scene.SelectedItem = (Shape)e.Node.Tag;
			grid.SelectedObject = scene.SelectedItem;
			watchGrid(true);
			render();
		}

		/// <summary>
		/// Hears every value the grid sets on the selected item: Mono's grid raises PropertyValueChanged
		/// only when the value it reads back equals the one it set, a property descriptor on every set.
		/// </summary>
		private void watchGrid(bool on)
		{
			// Returns at once when the grid shows nothing yet.
			if (grid.SelectedObject == null)
				return;
			foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(grid.SelectedObject))
				if (on)
					property.AddValueChanged(grid.SelectedObject, grid_PropertyValueChanged);
				else
					property.RemoveValueChanged(grid.SelectedObject, grid_PropertyValueChanged);
		}

		private void grid_PropertyValueChanged(object sender, EventArgs e)
		{
			Text = "Vectrix3D - " + scene.Title;
			refreshLabels(treeScene.Nodes);
			render();
		}

		/// <summary>
		/// TypeDescriptor.Refreshed is a static event, so any refresh is handled like an edit made
		/// in the grid.
		/// </summary>
		private void bag_Refreshed(RefreshEventArgs e)
		{
			grid_PropertyValueChanged(null, null);
		}

		protected override void Dispose(bool disposing)
		{
			// The event is static, so without this line it would keep referring to the form after
			// disposal.
			TypeDescriptor.Refreshed -= new RefreshEventHandler(this.bag_Refreshed);
			watchGrid(false);
			base.Dispose(disposing);
		}
		#endregion


		#region Mouse tracking
		internal void picDisplay_MouseDown(object sender, MouseEventArgs e)
		{
			tracker.grip(e);
		}

		internal void picDisplay_MouseMove(object sender, MouseEventArgs e)
		{
			// Only a drag after a grip moves anything; plain hovering draws nothing.
			if (tracker.isEngaged)
			{
				tracker.move(e);
				render();
			}
		}

		internal void picDisplay_MouseUp(object sender, MouseEventArgs e)
		{
			tracker.drop();
		}

		private void mnuTrackMode_Click(object sender, EventArgs e)
		{
			tracker.TrackingMode = (Tracker3d.TrackMode)checkOnly(mnuTracking, sender);
		}
		#endregion


		#region Menus
		private void mnuNewScene_Click(object sender, EventArgs e)
		{
			scene.clearScene();
			// After clearing, the scene itself is selected, so updateTree selects the root node.
			scene.SelectedItem = scene;
			updateTree();
		}

		private void mnuHello3dWorld_Click(object sender, EventArgs e)
		{
			scene.resetScene();
			updateTree();
		}

		private void mnuNewItem_Click(object sender, EventArgs e)
		{
			// The scene gets the result of clone() on the dialog's shape, not the dialog's shape
			// itself.
			if (newItemDialog.Show(this, scene) == DialogResult.OK)
				addItem(newItemDialog.Shape.clone());
		}

		/// <summary>Only the items under the scene's Items are copied and cut.</summary>
		private bool isItem(Shape shape)
		{
			return shape.descendantOf(scene.Items);
		}

		private void mnuCopy_Click(object sender, EventArgs e)
		{
			// Copy pushes a clone and leaves the item where it is; cut removes the item and pushes
			// the item itself.
			if (isItem(scene.SelectedItem))
				ClipBoard.push(scene.SelectedItem.clone());
		}

		private void mnuCut_Click(object sender, EventArgs e)
		{
			Shape shape = scene.SelectedItem;
			if (isItem(shape))
			{
				shape.parentShape.removeItem(shape);
				ClipBoard.push(shape);
				scene.SelectedItem = scene;
				updateTree();
			}
		}

		private void mnuPaste_Click(object sender, EventArgs e)
		{
			if (ClipBoard.hasObject())
				addItem(ClipBoard.pop());
		}

		/// <summary>
		/// New and pasted items always go under scene.Items, whatever is selected; selecting the
		/// new item first lets updateTree select its node.
		/// </summary>
		private void addItem(Shape shape)
		{
			scene.Items.addItem(shape);
			scene.SelectedItem = shape;
			updateTree();
		}

		private void mnuMeshDesigner_Click(object sender, EventArgs e)
		{
			MeshDesignTool tool = new MeshDesignTool(scene.MeshDesignTool, scene.SelectedItem);
			// The designer raises Render on its changes, and each one redraws this window.
			tool.Render += delegate { render(); };
			tool.StartPosition = FormStartPosition.Manual;
			tool.Location = new Point(Right, Top);
			tool.Show(this);
			render();
		}

		private void mnuShading_Click(object sender, EventArgs e)
		{
			pxRenderer.DefaultShader = (PxRenderer.ShadingType)checkOnly(mnuShading, sender);
			render();
		}

		private void mnuDepthCue_Click(object sender, EventArgs e)
		{
			// With CheckOnClick, Checked has already been toggled when Click fires, so it holds
			// the new state.
			pxRenderer.DepthFogEnabled = ((ToolStripMenuItem)sender).Checked;
			render();
		}

		private void mnuWireframeRenderer_Click(object sender, EventArgs e)
		{
			// The cast gives both branches of the conditional the common type Renderer.
			renderer = ((ToolStripMenuItem)sender).Checked ? (Renderer)wfRenderer : pxRenderer;
			render();
		}

		private void mnuRenderNormals_Click(object sender, EventArgs e)
		{
			wfRenderer.RenderNormals = ((ToolStripMenuItem)sender).Checked;
			render();
		}

		/// <summary>Checks the clicked item alone in its menu and returns its tag.</summary>
		private object checkOnly(ToolStripMenuItem menu, object sender)
		{
			// Every drop-down item here was added by addMenuItem, so the cast to ToolStripMenuItem
			// holds.
			foreach (ToolStripMenuItem item in menu.DropDownItems)
				item.Checked = item == sender;
			return ((ToolStripMenuItem)sender).Tag;
		}
		#endregion


		#region Window layout
		private ToolStripMenuItem addMenu(string text)
		{
			ToolStripMenuItem menu = new ToolStripMenuItem(text);
			mnuMain.Items.Add(menu);
			return menu;
		}

		private ToolStripMenuItem addMenuItem(ToolStripMenuItem menu, string text, EventHandler click)
		{
			ToolStripMenuItem item = new ToolStripMenuItem(text, null, click);
			menu.DropDownItems.Add(item);
			return item;
		}

		/// <summary>
		/// The Tracking and shading menus are built from enum values kept in each item's Tag, which
		/// checkOnly returns. The first tracking mode and Gouraud (index 2) start checked.
		/// </summary>
		private void InitializeComponent()
		{
			this.mnuMain = new MenuStrip();
			this.picDisplay = new PictureBox();
			this.txtLog = new TextBox();
			this.treeScene = new TreeView();
			this.grid = new PropertyGrid();

			ToolStripMenuItem menu = addMenu("File");
			addMenuItem(menu, "New scene", mnuNewScene_Click);
			addMenuItem(menu, "Hello 3D-world", mnuHello3dWorld_Click);

			menu = addMenu("Edit");
			addMenuItem(menu, "New item...", mnuNewItem_Click);
			addMenuItem(menu, "Copy", mnuCopy_Click);
			addMenuItem(menu, "Cut", mnuCut_Click);
			addMenuItem(menu, "Paste", mnuPaste_Click);

			menu = addMenu("Tools");
			addMenuItem(menu, "Mesh designer...", mnuMeshDesigner_Click);

			this.mnuTracking = addMenu("Tracking");
			foreach (Tracker3d.TrackMode mode in Enum.GetValues(typeof(Tracker3d.TrackMode)))
				addMenuItem(mnuTracking, mode.ToString(), mnuTrackMode_Click).Tag = mode;
			((ToolStripMenuItem)mnuTracking.DropDownItems[0]).Checked = true;

			menu = addMenu("Renderer");
			this.mnuShading = addMenuItem(menu, "Default shading", null);
			foreach (PxRenderer.ShadingType shading in new PxRenderer.ShadingType[] {
				PxRenderer.ShadingType.Wireframe, PxRenderer.ShadingType.Flat,
				PxRenderer.ShadingType.Gouraud, PxRenderer.ShadingType.Phong })
				addMenuItem(mnuShading, shading.ToString(), mnuShading_Click).Tag = shading;
			((ToolStripMenuItem)mnuShading.DropDownItems[2]).Checked = true;
			addMenuItem(menu, "Depth cue", mnuDepthCue_Click).CheckOnClick = true;
			addMenuItem(menu, "Wireframe renderer", mnuWireframeRenderer_Click).CheckOnClick = true;
			addMenuItem(menu, "Render normals", mnuRenderNormals_Click).CheckOnClick = true;

			// 
			// picDisplay
			// 
			this.picDisplay.Location = new Point(0, 24);
			// a pixel larger than the image: libgdiplus leaves a 24-bit image undrawn in a box of its size
			this.picDisplay.Size = new Size(405, 331);
			this.picDisplay.MouseDown += new MouseEventHandler(this.picDisplay_MouseDown);
			this.picDisplay.MouseMove += new MouseEventHandler(this.picDisplay_MouseMove);
			this.picDisplay.MouseUp += new MouseEventHandler(this.picDisplay_MouseUp);
			// 
			// txtLog
			// 
			this.txtLog.Location = new Point(0, 357);
			this.txtLog.Size = new Size(405, 82);
			this.txtLog.Multiline = true;
			this.txtLog.ReadOnly = true;
			this.txtLog.ScrollBars = ScrollBars.Vertical;
			// 
			// treeScene
			// 
			this.treeScene.Location = new Point(409, 24);
			this.treeScene.Size = new Size(260, 150);
			this.treeScene.HideSelection = false;
			this.treeScene.AfterSelect += new TreeViewEventHandler(this.treeScene_AfterSelect);
			// 
			// grid
			// 
			this.grid.Location = new Point(409, 178);
			this.grid.Size = new Size(260, 261);
			// an options bag announces its changes this way (Mono's grid raises no event for a new image)
			TypeDescriptor.Refreshed += new RefreshEventHandler(this.bag_Refreshed);
			// 
			// Vx3dDisplay
			// 
			this.ClientSize = new Size(669, 439);
			this.Controls.Add(this.picDisplay);
			this.Controls.Add(this.txtLog);
			this.Controls.Add(this.treeScene);
			this.Controls.Add(this.grid);
			this.Controls.Add(this.mnuMain);
			this.MainMenuStrip = this.mnuMain;
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.Name = "Vx3dDisplay";
		}
		#endregion
	}
}
