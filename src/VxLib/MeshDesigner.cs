/*
 * Lets a user step through another shape's vertices or triangles, pick vertices and edit them, and
 * draws an overlay that shows this. The step methods move a cursor through the target's core
 * vertex or triangle list: currentVertex, or currentTriangle in Face mode. toggleSelection adds
 * the vertices under the cursor to selectedVertices, and translate and setVertexDiffuse then
 * change those vertices in place. Each change sets needRedraw. update then copies the target's
 * global transform and calls encapsulate to rebuild the child items: the cursor indicator, the
 * selection markers, the axes and, for spline targets, the control quad. Setting a target or
 * deactivating clears everything, and reset then puts the cursor on the first element.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;

namespace Vectrix3D.VxLib
{
    public sealed class MeshDesigner : MimicShape
    {
        /// <summary>
        /// Vertex steps over single vertices and toggles them. Face steps over triangles and adds
        /// their three corners. VertexFamily steps over vertices and adds every vertex of each
        /// triangle that uses the current one.
        /// </summary>
        public enum SelectType
        {
            Vertex,
            Face,
            VertexFamily
        };

        public MeshDesigner(Shape targetShape)
        {
            // The setter runs newTargetAction, so the selection and items are cleared and reset
            // places the cursor before the properties below are set.
            TargetShape = targetShape;
            needUpdate = true;
            properties["shading"].Value = PxRenderer.ShadingType.Wireframe;
            properties["label"].Value = "MeshDesigner";
        }
        public void activate()
        {
            active = true;
        }
        public void deactivate()
        {
            // This runs while active is still true. Afterwards encapsulate adds no items, so the
            // next update leaves the overlay empty.
            newTargetAction();
            active = false;
        }
        [System.ComponentModel.Browsable(false)]
        public bool IsActive
        {
            get { return active; }
        }
        protected override void newTargetAction()
        {
            // The selection is dropped first, then the geometry and child items, and last reset
            // re-checks validity against the current target.
            deselectAll();
            clear();
            clearItems();
            reset();
        }
        private SelectType selectType = SelectType.Vertex;
        [System.ComponentModel.Browsable(false)]
        public SelectType SelectionType
        {
            get { return selectType; }
            // Changing mode keeps selectedVertices but moves the cursor to the first vertex or
            // triangle of the new kind.
            set { selectType = value; reset(); }
        }
        public int getCurrentIndex()
        {
            // Returns 0 when there is nothing to point at, the same value as a cursor on the first
            // element.
            if (!valid)
                return 0;
            switch (SelectionType)
            {
                case SelectType.Vertex:
                    return TargetShape.CoreVertices.IndexOf(currentVertex);
                case SelectType.Face:
                    return TargetShape.CoreTriangles.IndexOf(currentTriangle);
                case SelectType.VertexFamily:
                    return TargetShape.CoreVertices.IndexOf(currentVertex);
            }
            return 0;
        }

        public int getSelectableRange()
        {
            if (!valid)
                return 0;
            switch (SelectionType)
            {
                case SelectType.Vertex:
                    // Highest index in the list, e.g. 5 vertices give 4.
                    return TargetShape.CoreVertices.Count - 1;
                case SelectType.Face:
                    return TargetShape.CoreTriangles.Count - 1;
                case SelectType.VertexFamily:
                    return TargetShape.CoreVertices.Count - 1;
            }
            return 0;
        }
        public List<Vertex> getSelectedPoints()
        {
            // Hands out the live list, not a copy, so callers see later selection changes. Null
            // signals an inactive designer.
            return IsActive ? selectedVertices : null;
        }
        public void stepForward(int steps)
        {
            // reset sets valid only when the list for the current mode is non-empty, which keeps
            // the modulo below from being taken by zero.
            if (!valid)
                return;
            switch (SelectionType)
            {
                case SelectType.Vertex:
                    {
                        ListC<Vertex> vertices = TargetShape.CoreVertices;
                        // Wraps past the end: with 5 vertices, the cursor at 3 and steps 4, (3 +
                        // 4) % 5 = 2.
                        currentVertex = vertices[((vertices.IndexOf(currentVertex) + steps) % vertices.Count)];
                        break;
                    }
                case SelectType.Face:
                    {
                        ListC<Triangle> triangles = TargetShape.CoreTriangles;
                        currentTriangle = triangles[((triangles.IndexOf(currentTriangle) + steps) % triangles.Count)];
                        break;
                    }
                case SelectType.VertexFamily:
                    {
                        ListC<Vertex> vertices = TargetShape.CoreVertices;
                        currentVertex = vertices[((vertices.IndexOf(currentVertex) + steps) % vertices.Count)];
                        break;
                    }
            }
            needRedraw = true;
        }
        public void stepBackward(int steps)
        {
            if (!valid)
                return;

            switch (SelectionType)
            {
                case SelectType.Vertex:
                    {
                        ListC<Vertex> vertices = TargetShape.CoreVertices;
                        int i = vertices.IndexOf(currentVertex) - steps;
                        // C# % keeps the sign of a negative left side, so Count is added before
                        // the second %. With the cursor at 1, steps 3 and 5 vertices, i = -2 and
                        // (-2 % 5 + 5) % 5 = 3.
                        currentVertex = vertices[(i % vertices.Count + vertices.Count) % vertices.Count];
                        break;
                    }
                case SelectType.Face:
                    {
                        ListC<Triangle> triangles = TargetShape.CoreTriangles;
                        int i = triangles.IndexOf(currentTriangle) - steps;
                        currentTriangle = triangles[(i % triangles.Count + triangles.Count) % triangles.Count];
                        break;
                    }
                case SelectType.VertexFamily:
                    {
                        ListC<Vertex> vertices = TargetShape.CoreVertices;
                        int i = vertices.IndexOf(currentVertex) - steps;
                        currentVertex = vertices[(i % vertices.Count + vertices.Count) % vertices.Count];
                        break;
                    }
            }
            needRedraw = true;
        }
        public void stepTo(int index)
        {
            if (!valid)
                return;
            switch (SelectionType)
            {
                case SelectType.Vertex:
                    {
                        ListC<Vertex> vertices = TargetShape.CoreVertices;
                        // The index is wrapped, e.g. 7 with 5 vertices selects index 2.
                        currentVertex = vertices[index % vertices.Count];
                        break;
                    }
                case SelectType.Face:
                    {
                        ListC<Triangle> triangles = TargetShape.CoreTriangles;
                        currentTriangle = triangles[index % triangles.Count];
                        break;
                    }
                case SelectType.VertexFamily:
                    {
                        ListC<Vertex> vertices = TargetShape.CoreVertices;
                        currentVertex = vertices[index % vertices.Count];
                        break;
                    }
            }
            needRedraw = true;
        }
        public void toggleSelection()
        {
            if (!valid)
                return;
            switch (SelectionType)
            {
                case SelectType.Vertex:
                    // Only this mode removes an already selected vertex; the other modes pass
                    // false and only add.
                    select(currentVertex, true);
                    break;
                case SelectType.Face:
                    select(currentTriangle.v1, false);
                    select(currentTriangle.v2, false);
                    select(currentTriangle.v3, false);
                    break;
                case SelectType.VertexFamily:
                    // Scans every triangle and adds all corners of each one that contains the
                    // cursor, the cursor vertex included, so the whole fan around it is selected.
                    foreach (Triangle t in TargetShape.CoreTriangles)
                    {
                        if (t.has(currentVertex))
                        {
                            select(t.v1, false);
                            select(t.v2, false);
                            select(t.v3, false);
                        }
                    }
                    break;
            }
            needRedraw = true;
        }
        private void select(Vertex v, bool toggle)
        {
            // The Contains check keeps selectedVertices free of duplicates, so translate moves
            // each vertex once.
            if (selectedVertices.Contains(v))
            {
                if (toggle)
                    selectedVertices.Remove(v);
            }
            else
                selectedVertices.Add(v);
            needRedraw = true;
        }
        public void setVertexDiffuse(uint col)
        {
            // Writes straight into the target's vertex objects, since the selection holds
            // references taken from its core lists.
            foreach (Vertex v in selectedVertices)
                v.color = col;
        }
        public void deselectAll()
        {
            selectedVertices.Clear();
            needRedraw = true;
        }

        public bool addPoint()
        {
            return false;
        }

        public bool connect()
        {
            return false;
        }
        public void translate(Vectorf4d v)
        {
            if (IsActive)
            {
                // One matrix is built and applied to each selected vertex. Flagging the target
                // makes the next update rebuild the overlay, because update checks
                // TargetShape.needUpdate.
                Matrixf4d translation = Matrixf4d.translation(v);
                foreach (Vertex selected in selectedVertices)
                    selected.applyTransform(translation);
                TargetShape.needUpdate = true;
                needRedraw = true;
            }
        }
        private void reset()
        {
            // A designer aimed at itself is never valid, so it never steps through or draws its
            // own overlay geometry.
            if (TargetShape.Equals(this))
                valid = false;
            else
                switch (SelectionType)
                {
                    case SelectType.Vertex:
                        if (TargetShape.CoreVertices.Count > 0)
                        {
                            // The cursor starts on the first element. An empty list leaves valid
                            // false and the previous cursor field unchanged.
                            currentVertex = TargetShape.CoreVertices[0];
                            valid = true;
                        }
                        else
                            valid = false;
                        break;
                    case SelectType.Face:
                        if (TargetShape.CoreTriangles.Count > 0)
                        {
                            currentTriangle = TargetShape.CoreTriangles[0];
                            valid = true;
                        }
                        else
                            valid = false;
                        break;
                    case SelectType.VertexFamily:
                        if (TargetShape.CoreVertices.Count > 0)
                        {
                            currentVertex = TargetShape.CoreVertices[0];
                            valid = true;
                        }
                        else
                            valid = false;
                        break;
                }
            needRedraw = true;
        }
        public override void update()
        {
            // Copied on every call, before encapsulate reads Transform, which returns this field.
            // This way the overlay sits in the target's space and lines up with the target's
            // vertices.
            transform = TargetShape.GlobalTransform;
            if (needRedraw || TargetShape.needUpdate)
                encapsulate();
        }
        private void encapsulate()
        {
            clear();
            clearItems();
            // Marker sizes are divided by the target's scaling so they keep a fixed size once that
            // scaling is applied: scaling (2, 4, 1) gives a box of 5 × 2.5 × 10.
            Vectorf4d scaling = Transform.getScaling();
            SimpleBox3dShape vertexShape = new SimpleBox3dShape(10f / scaling.x, 10f / scaling.y, 10f / scaling.z);
            CompositeShape indicatorShape = new CompositeShape();
            // Cleared before building, so the next rebuild waits for a later change or for the
            // target to need an update. An invalid or inactive designer ends with the items just
            // cleared.
            needRedraw = false;
            if (valid && IsActive)
            {
                if (TargetShape is SplineShape)
                {
                    // The wireframe shading and blue material are set on the object that
                    // ControlQuad returns, before it is added as an item.
                    QuadShape controlQuad = ((SplineShape)TargetShape).ControlQuad;
                    controlQuad.properties["shading"].Value = PxRenderer.ShadingType.Wireframe;
                    controlQuad.properties["material"].Value = new Material(Color.CornflowerBlue);
                    addItem(controlQuad);
                }
                switch (SelectionType)
                {
                    case SelectType.Vertex:
                        // A box moved to the cursor vertex; in Face mode the three triangle edges
                        // are outlined instead.
                        indicatorShape.append(vertexShape.clone().applyTransform(Matrixf4d.translationTo(currentVertex)));
                        break;
                    case SelectType.Face:
                        indicatorShape.append(new SegmentShape(currentTriangle.v1, currentTriangle.v2));
                        indicatorShape.append(new SegmentShape(currentTriangle.v2, currentTriangle.v3));
                        indicatorShape.append(new SegmentShape(currentTriangle.v3, currentTriangle.v1));
                        break;
                    case SelectType.VertexFamily:
                        indicatorShape.append(vertexShape.clone().applyTransform(Matrixf4d.translationTo(currentVertex)));
                        // Each triangle that uses the cursor adds the edge opposite it, which
                        // outlines the ring of neighbouring vertices.
                        foreach (Triangle t in TargetShape.CoreTriangles)
                        {
                            if (t.has(currentVertex))
                            {
                                if (currentVertex == t.v1)
                                    indicatorShape.append(new SegmentShape(t.v2, t.v3));
                                else if (currentVertex == t.v2)
                                    indicatorShape.append(new SegmentShape(t.v1, t.v3));
                                else if (currentVertex == t.v3)
                                    indicatorShape.append(new SegmentShape(t.v1, t.v2));
                            }
                        }
                        break;
                }
                indicatorShape.properties["material"].Value = new Material(Color.Yellow);
                addItem(indicatorShape);
                foreach (Vertex v in selectedVertices)
                {
                    Shape selectedMarker = vertexShape.clone();
                    selectedMarker.properties["material"].Value = new Material(Color.Red);
                    // The scaling comes before the translation, so the red marker is half the size
                    // of the cursor box. Translating first would also scale its position toward
                    // the origin.
                    selectedMarker.applyTransform(Matrixf4d.scaling(new Vectorf4d(.5f, .5f, .5f)));
                    selectedMarker.applyTransform(Matrixf4d.translationTo(v));
                    addItem(selectedMarker);
                }
                // Axes of length 100, also divided by the scaling.
                addItem(new AxesShape(new Vectorf4d(100f / scaling.x, 100f / scaling.y, 100f / scaling.z), false, false, 0, false));
            }
        }
        /// <summary>
        /// Vertices of the target chosen by toggleSelection, without duplicates; translate and
        /// setVertexDiffuse act on them.
        /// </summary>
        private List<Vertex> selectedVertices = new List<Vertex>();
        /// <summary>
        /// Cursor for the Vertex and VertexFamily modes, while currentTriangle serves Face mode.
        /// Both stay null until reset finds an element.
        /// </summary>
        private Vertex currentVertex = null;
        private Triangle currentTriangle = null;
        /// <summary>
        /// Gates drawing, translate and getSelectedPoints; only activate and deactivate change it.
        /// </summary>
        private bool active = false;
        /// <summary>
        /// True only when reset found an element for the current mode on a target other than this
        /// designer. Every cursor method checks it first.
        /// </summary>
        private bool valid = false;
        /// <summary>
        /// Each change sets this and encapsulate clears it; update rebuilds while it is true.
        /// </summary>
        private bool needRedraw = false;
    }
}
