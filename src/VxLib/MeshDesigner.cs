using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;

namespace Vectrix3D.VxLib
{
    public sealed class MeshDesigner : MimicShape
    {
        public enum SelectType
        {
            Vertex,
            Face,
            VertexFamily
        };

        public MeshDesigner(Shape targetShape)
        {
            TargetShape = targetShape;
            needUpdate = true;
            properties["shading"].Value = PxRenderer.ShadingType.Wireframe;
            properties["label"].Value = "MeshDesigner";
        }
        public void activate()
        {
            render = true;
        }
        public void deactivate()
        {
            newTargetAction();
            render = false;
        }
        [System.ComponentModel.Browsable(false)]
        public bool IsActive
        {
            get { return render; }
        }
        protected override void newTargetAction()
        {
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
            set { selectType = value; reset(); }
        }
        public int getCurrentIndex()
        {
            if (!valid)
                return 0;
            switch (SelectionType)
            {
                case SelectType.Vertex:
                    return TargetShape.CoreVertices.IndexOf(hIv);
                case SelectType.Face:
                    return TargetShape.CoreTriangles.IndexOf(hIt);
                case SelectType.VertexFamily:
                    return TargetShape.CoreVertices.IndexOf(hIv);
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
            return IsActive ? sI : null;
        }
        public void stepForward(int steps)
        {
            if (!valid)
                return;
            switch (SelectionType)
            {
                case SelectType.Vertex:
                    {
                        ListC<Vertex> vertices = TargetShape.CoreVertices;
                        hIv = vertices[((vertices.IndexOf(hIv) + steps) % vertices.Count)];
                        break;
                    }
                case SelectType.Face:
                    {
                        ListC<Triangle> triangles = TargetShape.CoreTriangles;
                        hIt = triangles[((triangles.IndexOf(hIt) + steps) % triangles.Count)];
                        break;
                    }
                case SelectType.VertexFamily:
                    {
                        ListC<Vertex> vertices = TargetShape.CoreVertices;
                        hIv = vertices[((vertices.IndexOf(hIv) + steps) % vertices.Count)];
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
                        int i = vertices.IndexOf(hIv) - steps;
                        hIv = vertices[(i % vertices.Count + vertices.Count) % vertices.Count];
                        break;
                    }
                case SelectType.Face:
                    {
                        ListC<Triangle> triangles = TargetShape.CoreTriangles;
                        int i = triangles.IndexOf(hIt) - steps;
                        hIt = triangles[(i % triangles.Count + triangles.Count) % triangles.Count];
                        break;
                    }
                case SelectType.VertexFamily:
                    {
                        ListC<Vertex> vertices = TargetShape.CoreVertices;
                        int i = vertices.IndexOf(hIv) - steps;
                        hIv = vertices[(i % vertices.Count + vertices.Count) % vertices.Count];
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
                        hIv = vertices[index % vertices.Count];
                        break;
                    }
                case SelectType.Face:
                    {
                        ListC<Triangle> triangles = TargetShape.CoreTriangles;
                        hIt = triangles[index % triangles.Count];
                        break;
                    }
                case SelectType.VertexFamily:
                    {
                        ListC<Vertex> vertices = TargetShape.CoreVertices;
                        hIv = vertices[index % vertices.Count];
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
                    select(hIv, true);
                    break;
                case SelectType.Face:
                    select(hIt.v1, false);
                    select(hIt.v2, false);
                    select(hIt.v3, false);
                    break;
                case SelectType.VertexFamily:
                    foreach (Triangle t in TargetShape.CoreTriangles)
                    {
                        if (t.has(hIv))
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
            if (sI.Contains(v))
            {
                if (toggle)
                    sI.Remove(v);
            }
            else
                sI.Add(v);
            needRedraw = true;
        }
        public void setVertexDiffuse(uint col)
        {
            foreach (Vertex v in sI)
                v.color = col;
        }
        public void deselectAll()
        {
            sI.Clear();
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
                Matrixf4d o = Matrixf4d.translation(v);
                foreach (Vertex v_ in sI)
                    v_.applyTransform(o);
                TargetShape.needUpdate = true;
                needRedraw = true;
            }
        }
        private void reset()
        {
            if (TargetShape.Equals(this))
                valid = false;
            else
                switch (SelectionType)
                {
                    case SelectType.Vertex:
                        if (TargetShape.CoreVertices.Count > 0)
                        {
                            hIv = TargetShape.CoreVertices[0];
                            valid = true;
                        }
                        else
                            valid = false;
                        break;
                    case SelectType.Face:
                        if (TargetShape.CoreTriangles.Count > 0)
                        {
                            hIt = TargetShape.CoreTriangles[0];
                            valid = true;
                        }
                        else
                            valid = false;
                        break;
                    case SelectType.VertexFamily:
                        if (TargetShape.CoreVertices.Count > 0)
                        {
                            hIv = TargetShape.CoreVertices[0];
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
            transform = TargetShape.GlobalTransform;
            if (needRedraw || TargetShape.needUpdate)
                encapsulate();
        }
        private void encapsulate()
        {
            clear();
            clearItems();
            Vectorf4d scaling = Transform.getScaling();
            SimpleBox3dShape vertexShape = new SimpleBox3dShape(10f / scaling.x, 10f / scaling.y, 10f / scaling.z);
            CompositeShape indicatorShape = new CompositeShape();
            needRedraw = false;
            if (valid && IsActive)
            {
                if (TargetShape is SplineShape)
                {
                    QuadShape cq = ((SplineShape)TargetShape).ControlQuad;
                    cq.properties["shading"].Value = PxRenderer.ShadingType.Wireframe;
                    cq.properties["material"].Value = new Material(Color.CornflowerBlue);
                    addItem(cq);
                }
                switch (SelectionType)
                {
                    case SelectType.Vertex:
                        indicatorShape.append(vertexShape.clone().applyTransform(Matrixf4d.translationTo(hIv)));
                        break;
                    case SelectType.Face:
                        indicatorShape.append(new SegmentShape(hIt.v1, hIt.v2));
                        indicatorShape.append(new SegmentShape(hIt.v2, hIt.v3));
                        indicatorShape.append(new SegmentShape(hIt.v3, hIt.v1));
                        break;
                    case SelectType.VertexFamily:
                        indicatorShape.append(vertexShape.clone().applyTransform(Matrixf4d.translationTo(hIv)));
                        foreach (Triangle t in TargetShape.CoreTriangles)
                        {
                            if (t.has(hIv))
                            {
                                if (hIv == t.v1)
                                    indicatorShape.append(new SegmentShape(t.v2, t.v3));
                                else if (hIv == t.v2)
                                    indicatorShape.append(new SegmentShape(t.v1, t.v3));
                                else if (hIv == t.v3)
                                    indicatorShape.append(new SegmentShape(t.v1, t.v2));
                            }
                        }
                        break;
                }
                indicatorShape.properties["material"].Value = new Material(Color.Yellow);
                addItem(indicatorShape);
                foreach (Vertex v in sI)
                {
                    Shape vertexShape_ = vertexShape.clone();
                    vertexShape_.properties["material"].Value = new Material(Color.Red);
                    vertexShape_.applyTransform(Matrixf4d.scaling(new Vectorf4d(.5f, .5f, .5f)));
                    vertexShape_.applyTransform(Matrixf4d.translationTo(v));
                    addItem(vertexShape_);
                }
                addItem(new AxesShape(new Vectorf4d(100f / scaling.x, 100f / scaling.y, 100f / scaling.z), false, false, 0, false));
            }
        }
        private List<Vertex> sI = new List<Vertex>();
        private Vertex hIv = null;
        private Triangle hIt = null;
        private bool render = false;
        private bool valid = false;
        private bool needRedraw = false;
    }
}
