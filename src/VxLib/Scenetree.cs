using System.Drawing;
using System.ComponentModel;

namespace Vectrix3D.VxLib
{
    /// <summary>
    /// Class for the main nodes in a <see cref="Scene"/>. This abstract class provides the basic functionality and
    /// public fields that are shared between different <see cref="SceneTreeNode"/>s. 
    /// </summary>
    public abstract class SceneTreeNode
    {
        public int iconIndex = 0;
        public Color fontColor = Color.Black;
        /// <summary>Defines the visibility of the node in a <see cref="Scene"/>'s scene tree</summary>
        public bool visibleInTree = true;

        /// <summary>
        /// Leaves the field defaults in place: icon 0, black font and visible in the tree.
        /// </summary>
        protected SceneTreeNode() { }

        /// <summary>
        /// Generic copy constructor for implementations of <see cref="SceneTreeNode"/>.
        /// </summary>
        protected SceneTreeNode(SceneTreeNode stn)
        {
            // Copies only the three shared fields. Color is a struct, so later changes to the
            // source's fontColor do not reach the copy.
            iconIndex = stn.iconIndex;
            fontColor = stn.fontColor;
            visibleInTree = stn.visibleInTree;
        }

        /// <summary>
        /// Defines the number of direct child nodes of this scene tree node. Sub-children not included. 
        /// </summary>
        [Browsable(false)]
        public virtual int nbrSubNodes { get { return 0; } }
    }
}
