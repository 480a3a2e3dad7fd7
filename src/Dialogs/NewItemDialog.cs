/*
 * Lets the user pick a shape kind from a tree, set its grid resolution and double-sidedness, and
 * watch a spinning wireframe preview before confirming. Selecting a tree node turns its Tag into
 * an index, and every control change calls updateDialog. That method builds a shape through
 * createShape, keeps a clone as the result, and puts the built shape into a private scene. A timer
 * rotates that shape and renders the scene into a bitmap shown in the picture box. Callers open
 * the dialog with Show and read Shape afterwards.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using Vectrix3D.VxLib;
using Vectrix3D.VxLib.Bitmapping;

namespace Vectrix3D
{
    public partial class NewItemDialog : Form
    {
        /// <summary>
        /// One-item scene holding only the preview shape; updateDialog clears and refills it.
        /// </summary>
        private Scene scene;
        private WfRenderer renderer;
        /// <summary>
        /// Bitmap the renderer draws into through quickMap; picOut displays it directly, so a
        /// Refresh shows the latest frame.
        /// </summary>
        private Bitmap original;
        private QuickMap24 quickMap;

        private Shape previewShape;
        private Shape newShape;
        /// <summary>
        /// Shape kind taken from the selected node's Tag; -1 for group nodes and before any
        /// selection, which makes createShape return null.
        /// </summary>
        private int curIndex = -1;
        /// <summary>
        /// Set while updateDialog writes the spinners, so their ValueChanged handlers do not
        /// re-enter it.
        /// </summary>
        private bool updating = false;
        /// <summary>
        /// Default resolutions per shape index; a 0 marks a direction the shape ignores, e.g. index
        /// 9 uses only X (10) and index 14 uses neither.
        /// </summary>
        private int[] defaultXRes = { 1, 10, 1, 10, 10, 10, 10, 10, 10, 10, 26, 10, 25, 26, 0 };
        private int[] defaultYRes = { 1, 10, 1, 10, 10, 4, 4, 4, 4, 0, 10, 10, 25, 26, 0 };

        public NewItemDialog()
        {
            InitializeComponent();
            
            // Viewspace is two pixels smaller than the 160x100 bitmap.
            scene = new Scene(new Camera(new Frustum(new Viewspace(
                                        160 - 2, 100 - 2, -1, -4000), -500), new Pointf4d(-500, 500, 1000), Pointf4d.Origo()));
            scene.BackgroundColorC = Color.FromName("Control");
            
            original = new Bitmap(160, 100, PixelFormat.Format24bppRgb);
            quickMap = new QuickMap24(ref original);

            renderer = new WfRenderer(quickMap);
            picOut.Image = original;
        }

        /// <summary>
        /// Clone of the last shape built by updateDialog, not the rotating preview; null until a
        /// shape kind has been chosen.
        /// </summary>
        public Shape Shape
        {
            get { return newShape; }
        }

        /// <summary>
        /// The timer runs only while the modal dialog is open, and only if preview is checked.
        /// </summary>
        public DialogResult Show(IWin32Window owner, Scene s)
        {
            tmrRender.Enabled = chkPreview.Checked;
            DialogResult dr = ShowDialog(owner);
            tmrRender.Enabled = false;
            return dr;
        }

        private void renderPreview(object sender, EventArgs e)
        {
            if (previewShape == null)
                return;
            // At the 25 ms interval this is up to 40 ticks a second, about 1.96 radians a second
            // around the up axis.
            previewShape.rotate(Matrixf4d.rotation(0.049087387f, Vectorf4d.Up()));
            renderer.renderScene(scene);
            picOut.Refresh();
        }

        private void updateDialog()
        {
            updating = true;

            Shape shape = createShape();
            if (shape != null)
            {
                // For a torus (index 11), both defaults are 10, so both directions count as used.
                bool usesX = (defaultXRes[curIndex] > 0);
                bool usesY = (defaultYRes[curIndex] > 0);

                // The clone is taken before the preview transform is applied, so the result keeps
                // its own unrotated state.
                newShape = shape.clone();
                // Carries the previous preview's accumulated rotation over, so the preview does
                // not snap back when a setting changes.
                if (previewShape != null)
                    shape.rotate(previewShape.Transform);
                previewShape = shape;
                scene.clearItems();
                scene.addItem(previewShape);
                tmrRender.Enabled = chkPreview.Checked;

                if (usesX)
                {
                    lblDefX.Text = defaultXRes[curIndex].ToString();
                    // In default mode the spinners follow the defaults, so switching to Custom
                    // starts from them; this write fires ValueChanged, hence the updating flag.
                    if (!rbtnCust.Checked)
                        numCustX.Value = defaultXRes[curIndex];
                } else lblDefX.Text = "-";

                if (usesY)
                {
                    lblDefY.Text = defaultYRes[curIndex].ToString();
                    if (!rbtnCust.Checked)
                        numCustY.Value = defaultYRes[curIndex];
                }
                else lblDefY.Text = "-";

                // A spinner is editable only in custom mode and only for a direction the shape
                // uses.
                numCustX.Enabled = rbtnCust.Checked ? usesX : false;
                numCustY.Enabled = rbtnCust.Checked ? usesY : false;
                lblDefX.Enabled = lblDefY.Enabled = rbtnDef.Checked;
                
                btnOk.Enabled = true;
            }
            else
            {
                // Group nodes end here: no result can be confirmed and the preview stops.
                lblDefX.Text = lblDefY.Text = "-";
                numCustX.Enabled = numCustY.Enabled = false;
                btnOk.Enabled = false;
                tmrRender.Enabled = false;
            }

            // Wipes the last frame; with the timer running, the next tick draws the new shape.
            quickMap.Graphics.Clear(BackColor);
            picOut.Refresh();
            updating = false;
        }

        private Shape createShape()
        {
            if (curIndex >= 0)
            {
                // In custom mode the spinner values (1 to 150) replace the defaults.
                int xRes = rbtnDef.Checked ? defaultXRes[curIndex] : (int)numCustX.Value;
                int yRes = rbtnDef.Checked ? defaultYRes[curIndex] : (int)numCustY.Value;

                Shape shape = new Shape();
                switch (curIndex)
                {
                    case 0:
                        shape = new QuadShape(150, xRes, yRes);
                        break;
                    case 1:
                        shape = new SineQuadShape(150, 100, xRes, yRes);
                        break;
                    case 2:
                        shape = new CubeShape(150, xRes, yRes);
                        break;
                    case 3:
                        shape = new SphereShape(100, xRes, yRes);
                        break;
                    case 4:
                        shape = new Capsule(xRes, yRes, 100, Primitive.SeamType.Closed);
                        break;
                    case 5:
                        shape = new ConeShape(100, 150, xRes, yRes);
                        break;
                    case 6:
                        shape = new RigidConeShape(100, 150, xRes, yRes);
                        break;
                    case 7:
                        shape = new CylinderShape(100, 150, xRes, yRes);
                        break;
                    case 8:
                        shape = new RigidCylinderShape(100, 150, xRes, yRes);
                        break;
                    case 9:
                        shape = new BezierPatchShape(150, xRes);
                        break;
                    case 10:
                        shape = new TorusKnotShape(xRes, yRes);
                        break;
                    case 11:
                        shape = new TorusShape(100, xRes, yRes);
                        break;
                    case 12:
                        shape = new HelixShape(100, 2, xRes, yRes);
                        break;
                    case 13:
                        shape = new FlowerShape(100, xRes, yRes);
                        break;
                    case 14:
                        // Empty container has no geometry; only its icon index is set.
                        shape = new Shape();
                        shape.iconIndex = 1;
                        break;
                    default:
                        shape = null;
                        break;
                }

                // Double-sided wraps the shape in a composite holding it and a mirrored copy.
                if (shape != null && chkDblSide.Checked)
                {
                    CompositeShape doubleSided = new CompositeShape();
                    doubleSided.append(shape);
                    doubleSided.appendMirror();
                    shape = doubleSided;
                }
                return shape;
            }
            return null;
        }

        private void treeNewShape_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (treeNewShape.SelectedNode != null)
            {
                // Group nodes carry "-1", so they reach updateDialog with no shape.
                curIndex = Int32.Parse(treeNewShape.SelectedNode.Tag.ToString());
                updateDialog();
            }
        }

        /// <summary>
        /// Both radio handlers fire on one switch, so updateDialog runs twice; the result is the
        /// same.
        /// </summary>
        private void rbtnDef_CheckedChanged(object sender, EventArgs e)
        {
            updateDialog();
        }

        private void rbtnCust_CheckedChanged(object sender, EventArgs e)
        {
            updateDialog();
        }

        private void chkDblSide_CheckedChanged(object sender, EventArgs e)
        {
            updateDialog();
        }

        private void numCustX_ValueChanged(object sender, EventArgs e)
        {
            if (!updating) updateDialog();
        }

        private void numCustY_ValueChanged(object sender, EventArgs e)
        {
            if (!updating) updateDialog();
        }

        /// <summary>
        /// Stops rendering before the form goes away.
        /// </summary>
        private void NewItemDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            tmrRender.Enabled = false;
            this.Hide();
        }
        /// <summary>
        /// Also rebuilds so the timer state matches the current selection.
        /// </summary>
        private void chkPreview_CheckedChanged(object sender, EventArgs e)
        {
            tmrRender.Enabled = chkPreview.Checked;
            updateDialog();
        }
    }
}
