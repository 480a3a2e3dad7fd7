/*
 * Base for shapes that follow another shape. Transform reports the protected transform field, and
 * assigning TargetShape calls newTargetAction.
 */
using System.ComponentModel;

namespace Vectrix3D.VxLib
{
    public abstract class MimicShape : CompositeShape
    {
        [Browsable(false)]
        public override Matrixf4d Transform
        {
            get { return transform; }
        }
        private Shape targetShape;
        [Browsable(false)]
        public Shape TargetShape
        {
            get { return targetShape; }
            // The hook runs after the field changes, so it sees the new target.
            set { targetShape = value; newTargetAction(); }
        }
        protected virtual void newTargetAction() { }
        protected Matrixf4d transform = Matrixf4d.identity();
    }
}
