/*
 * Runs a small tool window that drives a MeshDesigner over one shape. The constructor loads the
 * shape's material diffuse colour and alpha into the controls, gives the designer its target and
 * activates it. After that, the buttons and the track bar move the designer's current index,
 * change which points are selected, or write a colour into the selected vertices. Each action
 * raises Render so that the owner can redraw, and closing the window deactivates the designer.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Vectrix3D.VxLib;

namespace Vectrix3D
{
	public class MeshDesignTool : Form
	{
		/// <summary>
		/// All navigation, selection and colour writes are passed to this designer; the form keeps
		/// no vertex state of its own.
		/// </summary>
		private Vectrix3D.VxLib.MeshDesigner md;
		/// <summary>
		/// Used only for its material in the constructor and for the vertex total in the selection
		/// label.
		/// </summary>
		private Shape shape;

		public delegate void RenderEventHandler(object sender, EventArgs e);
		/// <summary>
		/// Raised by yieldRender after every change to the designer so that a subscriber can
		/// repaint the view.
		/// </summary>
		public event RenderEventHandler Render;

		private TrackBar trcIterate;
		private Button btnSelect;
		private Button btnDeselectAll;
		private ComboBox cmbSubset;
		private GroupBox groupBox1;
		private Button btnAssign;
		private Button btnLeft;
		private Button btnRight;
		private Button btnFastLeft;
		private Button btnFastRight;
		private Button btnDiffuseCol;
		private GroupBox groupBox2;
		private Label lblSelectedRange;
		private Label label1;
		private ImageList imgListIterate;
		private ColorDialog dlgColor;
		private Label label4;
		private Label label2;
		private NumericUpDown numAlpha;
		private System.ComponentModel.IContainer components = null;

		public MeshDesignTool(MeshDesigner md, Shape shape)
		{
			InitializeComponent();

			this.md = md;
			this.shape = shape;

			// curr state of boxes
			Material m = (Material)shape.properties["material"].Value;
			btnDiffuseCol.BackColor = Vectrix3D.VxLib.ARGB.toColor(m.Diffuse);
			numAlpha.Value = m.Alpha;
			// Changing the index from -1 to 0 fires cmbSubset_SelectedIndexChanged, so the first
			// selection type is set on the designer before TargetShape is assigned below.
			cmbSubset.SelectedIndex = 0;

			this.md.TargetShape = shape;
			this.md.activate();
			resetSlider();
			updateSelectionText();
		}


		private void yieldRender()
		{
			if (Render != null)
				Render(this, new EventArgs());
		}


		/// <summary>
		/// Fits the slider to the designer's selectable range and sets it back to zero; with a
		/// range of -1 the slider keeps its old maximum and position.
		/// </summary>
		private void resetSlider()
		{
			int range = md.getSelectableRange();
			if (range > -1)
			{
				trcIterate.Maximum = range;
				trcIterate.Value = 0;
			}
		}


		private void updateSlider()
		{
			// The designer's index must stay within 0..Maximum, because TrackBar throws on an
			// out-of-range Value.
			trcIterate.Value = md.getCurrentIndex();
		}


		private void updateSelectionText()
		{
			lblSelectedRange.Text = String.Format("{0}/{1} selected.", md.getSelectedPoints().Count, shape.vertexCount());
		}


		#region Iterate vertices GUI events
		private void btnLeft_Click(object sender, System.EventArgs e)
		{
			md.stepBackward(1);
			updateSlider();
			yieldRender();
		}


		private void btnRight_Click(object sender, System.EventArgs e)
		{
			md.stepForward(1);
			updateSlider();
			yieldRender();
		}


		private void btnFastLeft_Click(object sender, System.EventArgs e)
		{
			md.stepBackward(10);
			updateSlider();
			yieldRender();
		}


		private void btnFastRight_Click(object sender, System.EventArgs e)
		{
			md.stepForward(10);
			updateSlider();
			yieldRender();
		}


		private void trcIterate_Scroll(object sender, System.EventArgs e)
		{
			// No updateSlider here, because the slider already holds the value that was just sent.
			md.stepTo(trcIterate.Value);
			yieldRender();
		}


		private void btnSelect_Click(object sender, System.EventArgs e)
		{
			md.toggleSelection();
			updateSelectionText();
			
			yieldRender();
		}

		private void btnDeselectAll_Click(object sender, System.EventArgs e)
		{
			md.deselectAll();
			updateSelectionText();

			yieldRender();
		}


		private void cmbSubset_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			md.SelectionType = (MeshDesigner.SelectType)cmbSubset.SelectedIndex;
			resetSlider();

			yieldRender();
		}
		#endregion

		#region Selected vertices GUI events
		private void btnDiffuseCol_Click(object sender, System.EventArgs e)
		{
			// The button's BackColor stores the chosen colour; nothing reaches the mesh until
			// Assign is pressed.
			dlgColor.Color = btnDiffuseCol.BackColor;
			if (dlgColor.ShowDialog(this) == DialogResult.OK)
				btnDiffuseCol.BackColor = dlgColor.Color;
		}


		private void btnAssign_Click(object sender, System.EventArgs e)
		{
			// fromColor always gives alpha 255, and setAlpha then replaces that byte; colour
			// (10,20,30) with alpha 128 gives 0x800A141E.
			uint diffuse = ARGB.setAlpha(ARGB.fromColor(btnDiffuseCol.BackColor), (byte)numAlpha.Value);
			md.setVertexDiffuse(diffuse);

			yieldRender();
		}
		#endregion

		private void MeshDesignTool_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Deactivate first, so that the redraw that follows sees the designer already switched
			// off.
			md.deactivate();
			yieldRender();
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}


		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MeshDesignTool));
			this.trcIterate = new System.Windows.Forms.TrackBar();
			this.btnSelect = new System.Windows.Forms.Button();
			this.btnDeselectAll = new System.Windows.Forms.Button();
			this.cmbSubset = new System.Windows.Forms.ComboBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label1 = new System.Windows.Forms.Label();
			this.btnFastRight = new System.Windows.Forms.Button();
			this.btnRight = new System.Windows.Forms.Button();
			this.btnFastLeft = new System.Windows.Forms.Button();
			this.btnLeft = new System.Windows.Forms.Button();
			this.btnAssign = new System.Windows.Forms.Button();
			this.btnDiffuseCol = new System.Windows.Forms.Button();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.label4 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.numAlpha = new System.Windows.Forms.NumericUpDown();
			this.lblSelectedRange = new System.Windows.Forms.Label();
			this.imgListIterate = new System.Windows.Forms.ImageList(this.components);
			this.dlgColor = new System.Windows.Forms.ColorDialog();
			((System.ComponentModel.ISupportInitialize)(this.trcIterate)).BeginInit();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numAlpha)).BeginInit();
			this.SuspendLayout();
			// 
			// trcIterate
			// 
			this.trcIterate.AutoSize = false;
			this.trcIterate.Location = new System.Drawing.Point(8, 64);
			this.trcIterate.Margin = new System.Windows.Forms.Padding(2);
			this.trcIterate.Name = "trcIterate";
			this.trcIterate.Size = new System.Drawing.Size(128, 28);
			this.trcIterate.TabIndex = 2;
			this.trcIterate.TickStyle = System.Windows.Forms.TickStyle.None;
			this.trcIterate.Scroll += new System.EventHandler(this.trcIterate_Scroll);
			// 
			// btnSelect
			// 
			this.btnSelect.Location = new System.Drawing.Point(8, 96);
			this.btnSelect.Margin = new System.Windows.Forms.Padding(2);
			this.btnSelect.Name = "btnSelect";
			this.btnSelect.Size = new System.Drawing.Size(62, 20);
			this.btnSelect.TabIndex = 3;
			this.btnSelect.Text = "Select";
			this.btnSelect.UseVisualStyleBackColor = true;
			this.btnSelect.Click += new System.EventHandler(this.btnSelect_Click);
			// 
			// btnDeselectAll
			// 
			this.btnDeselectAll.Location = new System.Drawing.Point(74, 96);
			this.btnDeselectAll.Margin = new System.Windows.Forms.Padding(2);
			this.btnDeselectAll.Name = "btnDeselectAll";
			this.btnDeselectAll.Size = new System.Drawing.Size(62, 20);
			this.btnDeselectAll.TabIndex = 4;
			this.btnDeselectAll.Text = "Deselect all";
			this.btnDeselectAll.UseVisualStyleBackColor = true;
			this.btnDeselectAll.Click += new System.EventHandler(this.btnDeselectAll_Click);
			// 
			// cmbSubset
			// 
			this.cmbSubset.FormattingEnabled = true;
			this.cmbSubset.Items.AddRange(new object[] {
            "Vertex",
            "Face",
            "Fan"});
			this.cmbSubset.Location = new System.Drawing.Point(44, 17);
			this.cmbSubset.Margin = new System.Windows.Forms.Padding(2);
			this.cmbSubset.Name = "cmbSubset";
			this.cmbSubset.Size = new System.Drawing.Size(92, 19);
			this.cmbSubset.TabIndex = 5;
			this.cmbSubset.SelectedIndexChanged += new System.EventHandler(this.cmbSubset_SelectedIndexChanged);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.btnFastRight);
			this.groupBox1.Controls.Add(this.btnDeselectAll);
			this.groupBox1.Controls.Add(this.cmbSubset);
			this.groupBox1.Controls.Add(this.btnSelect);
			this.groupBox1.Controls.Add(this.btnRight);
			this.groupBox1.Controls.Add(this.trcIterate);
			this.groupBox1.Controls.Add(this.btnFastLeft);
			this.groupBox1.Controls.Add(this.btnLeft);
			this.groupBox1.Location = new System.Drawing.Point(11, 11);
			this.groupBox1.Margin = new System.Windows.Forms.Padding(2);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Padding = new System.Windows.Forms.Padding(2);
			this.groupBox1.Size = new System.Drawing.Size(149, 126);
			this.groupBox1.TabIndex = 6;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Iterate vertices";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(6, 17);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(33, 11);
			this.label1.TabIndex = 6;
			this.label1.Text = "Subset";
			// 
			// btnFastRight
			// 
			this.btnFastRight.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnFastRight.BackgroundImage")));
			this.btnFastRight.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.btnFastRight.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
			this.btnFastRight.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnFastRight.ImageIndex = 1;
			this.btnFastRight.Location = new System.Drawing.Point(107, 40);
			this.btnFastRight.Margin = new System.Windows.Forms.Padding(2);
			this.btnFastRight.Name = "btnFastRight";
			this.btnFastRight.Size = new System.Drawing.Size(29, 20);
			this.btnFastRight.TabIndex = 10;
			this.btnFastRight.UseVisualStyleBackColor = true;
			this.btnFastRight.Click += new System.EventHandler(this.btnFastRight_Click);
			// 
			// btnRight
			// 
			this.btnRight.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnRight.BackgroundImage")));
			this.btnRight.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.btnRight.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
			this.btnRight.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnRight.ImageIndex = 3;
			this.btnRight.Location = new System.Drawing.Point(74, 40);
			this.btnRight.Margin = new System.Windows.Forms.Padding(2);
			this.btnRight.Name = "btnRight";
			this.btnRight.Size = new System.Drawing.Size(29, 20);
			this.btnRight.TabIndex = 8;
			this.btnRight.UseVisualStyleBackColor = true;
			this.btnRight.Click += new System.EventHandler(this.btnRight_Click);
			// 
			// btnFastLeft
			// 
			this.btnFastLeft.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnFastLeft.BackgroundImage")));
			this.btnFastLeft.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.btnFastLeft.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
			this.btnFastLeft.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnFastLeft.ImageIndex = 0;
			this.btnFastLeft.Location = new System.Drawing.Point(8, 40);
			this.btnFastLeft.Margin = new System.Windows.Forms.Padding(2);
			this.btnFastLeft.Name = "btnFastLeft";
			this.btnFastLeft.Size = new System.Drawing.Size(29, 20);
			this.btnFastLeft.TabIndex = 9;
			this.btnFastLeft.UseVisualStyleBackColor = true;
			this.btnFastLeft.Click += new System.EventHandler(this.btnFastLeft_Click);
			// 
			// btnLeft
			// 
			this.btnLeft.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnLeft.BackgroundImage")));
			this.btnLeft.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
			this.btnLeft.FlatAppearance.BorderColor = System.Drawing.SystemColors.ActiveCaption;
			this.btnLeft.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnLeft.ImageIndex = 2;
			this.btnLeft.Location = new System.Drawing.Point(41, 40);
			this.btnLeft.Margin = new System.Windows.Forms.Padding(2);
			this.btnLeft.Name = "btnLeft";
			this.btnLeft.Size = new System.Drawing.Size(29, 20);
			this.btnLeft.TabIndex = 7;
			this.btnLeft.UseVisualStyleBackColor = true;
			this.btnLeft.Click += new System.EventHandler(this.btnLeft_Click);
			// 
			// btnAssign
			// 
			this.btnAssign.Location = new System.Drawing.Point(7, 96);
			this.btnAssign.Margin = new System.Windows.Forms.Padding(2);
			this.btnAssign.Name = "btnAssign";
			this.btnAssign.Size = new System.Drawing.Size(97, 20);
			this.btnAssign.TabIndex = 2;
			this.btnAssign.Text = "Assign per-vertex";
			this.btnAssign.UseVisualStyleBackColor = true;
			this.btnAssign.Click += new System.EventHandler(this.btnAssign_Click);
			// 
			// btnDiffuseCol
			// 
			this.btnDiffuseCol.BackColor = System.Drawing.SystemColors.MenuHighlight;
			this.btnDiffuseCol.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnDiffuseCol.Location = new System.Drawing.Point(44, 35);
			this.btnDiffuseCol.Margin = new System.Windows.Forms.Padding(2);
			this.btnDiffuseCol.Name = "btnDiffuseCol";
			this.btnDiffuseCol.Size = new System.Drawing.Size(60, 18);
			this.btnDiffuseCol.TabIndex = 4;
			this.btnDiffuseCol.UseVisualStyleBackColor = false;
			this.btnDiffuseCol.Click += new System.EventHandler(this.btnDiffuseCol_Click);
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.label4);
			this.groupBox2.Controls.Add(this.label2);
			this.groupBox2.Controls.Add(this.numAlpha);
			this.groupBox2.Controls.Add(this.btnDiffuseCol);
			this.groupBox2.Controls.Add(this.lblSelectedRange);
			this.groupBox2.Controls.Add(this.btnAssign);
			this.groupBox2.Location = new System.Drawing.Point(164, 11);
			this.groupBox2.Margin = new System.Windows.Forms.Padding(2);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Padding = new System.Windows.Forms.Padding(2);
			this.groupBox2.Size = new System.Drawing.Size(115, 126);
			this.groupBox2.TabIndex = 11;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Selected vertices";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(5, 60);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(29, 11);
			this.label4.TabIndex = 7;
			this.label4.Text = "Alpha";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(5, 42);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(34, 11);
			this.label2.TabIndex = 6;
			this.label2.Text = "Diffuse";
			// 
			// numAlpha
			// 
			this.numAlpha.Location = new System.Drawing.Point(44, 58);
			this.numAlpha.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
			this.numAlpha.Name = "numAlpha";
			this.numAlpha.Size = new System.Drawing.Size(60, 18);
			this.numAlpha.TabIndex = 5;
			this.numAlpha.Value = new decimal(new int[] {
            255,
            0,
            0,
            0});
			// 
			// lblSelectedRange
			// 
			this.lblSelectedRange.AutoSize = true;
			this.lblSelectedRange.Font = new System.Drawing.Font("Tahoma", 6.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblSelectedRange.Location = new System.Drawing.Point(5, 14);
			this.lblSelectedRange.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			this.lblSelectedRange.Name = "lblSelectedRange";
			this.lblSelectedRange.Size = new System.Drawing.Size(68, 11);
			this.lblSelectedRange.TabIndex = 1;
			this.lblSelectedRange.Text = "#/# selected";
			// 
			// imgListIterate
			// 
			this.imgListIterate.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgListIterate.ImageStream")));
			this.imgListIterate.TransparentColor = System.Drawing.Color.White;
			this.imgListIterate.Images.SetKeyName(0, "md_right_2.png");
			this.imgListIterate.Images.SetKeyName(1, "md_left_2.png");
			this.imgListIterate.Images.SetKeyName(2, "md_fastright_2.PNG");
			this.imgListIterate.Images.SetKeyName(3, "md_fastleft_2.PNG");
			// 
			// MeshDesignTool
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(5F, 11F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(290, 149);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Font = new System.Drawing.Font("Tahoma", 6.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Margin = new System.Windows.Forms.Padding(2);
			this.Name = "MeshDesignTool";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "MeshDesign";
			this.TopMost = true;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MeshDesignTool_FormClosing);
			((System.ComponentModel.ISupportInitialize)(this.trcIterate)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numAlpha)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
