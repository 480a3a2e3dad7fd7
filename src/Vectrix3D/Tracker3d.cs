/*
 * Turns mouse drags into changes to the scene camera, the selected item or the mesh design tool.
 * grip chooses a handler from the current TrackMode and the button (left or right) and records the
 * press position. Each move then runs that handler and stores the new position, so every handler
 * works from the difference since the previous event. drop clears the handler and ends the drag.
 * Calls are expected in the order grip, any number of moves, drop.
 */
using System.Windows.Forms;
using Vectrix3D.VxLib;

namespace Vectrix3D
{
    public class Tracker3d
    {
        public enum TrackMode { Pan, LookAt, Translate, Scale, Rotate, TranslatePoint }
        private delegate void mouseActionDlg(MouseEventArgs args);

        /// <summary>
        /// Null means no drag is in progress. grip sets it and drop clears it, and isEngaged reads
        /// it.
        /// </summary>
        private mouseActionDlg mouseAction;
        private TrackMode tMode = TrackMode.Pan;
        private Scene scene;
        /// <summary>
        /// Multiplies the pixel delta before atan in the orient and look-at handlers; the rotate
        /// handlers use a literal 3 instead.
        /// </summary>
        private float camSpeedAmp = 3;
        /// <summary>
        /// Mouse position from the previous event. Handlers read it before move overwrites it.
        /// </summary>
        private int lastX, lastY;
        /// <summary>
        /// Reciprocal of the camera distance, so the same drag turns by a smaller angle when the
        /// camera is farther away. For example, 10 px at distance 30 gives atan(10 * 3 / 30) =
        /// atan(1).
        /// </summary>
        private float distRp;
        private Matrixf4d camBasis;

        public Tracker3d(Scene scene)
        {
            this.scene = scene;
        }

        public TrackMode TrackingMode
        {
            get { return tMode; }
            set { tMode = value; }
        }

        public void grip(MouseEventArgs args)
        {
            // Other buttons return here without touching mouseAction or lastX/lastY, so a drag
            // already in progress carries on unchanged.
            if (args.Button != MouseButtons.Left &&
                args.Button != MouseButtons.Right)
                return;

            switch (tMode)
            {
                case TrackMode.Pan:
                    switch (args.Button)
                    {
                        case MouseButtons.Left:
                            mouseAction = actionOrient;
                            break;
                        case MouseButtons.Right:
                            mouseAction = actionZoom;
                            break;
                        default:
                            break;
                    }
                    break;

                case TrackMode.LookAt:
                    switch (args.Button)
                    {
                        case MouseButtons.Left:
                            mouseAction = actionLookAtXZ;
                            break;
                        case MouseButtons.Right:
                            mouseAction = actionLookAtY;
                            break;
                        default:
                            break;
                    }
                    break;

                case TrackMode.Translate:
                    switch (args.Button)
                    {
                        case MouseButtons.Left:
                            mouseAction = actionTranslateXZ;
                            break;
                        case MouseButtons.Right:
                            mouseAction = actionTranslateY;
                            break;
                        default:
                            break;
                    }
                    break;

                case TrackMode.Scale:
                    switch (args.Button)
                    {
                        case MouseButtons.Left:
                            mouseAction = actionScaleXZ;
                            break;
                        case MouseButtons.Right:
                            mouseAction = actionScaleY;
                            break;
                        default:
                            break;
                    }
                    break;

                case TrackMode.Rotate:
                    switch (args.Button)
                    {
                        case MouseButtons.Left:
                            mouseAction = actionRotateXY;
                            break;
                        case MouseButtons.Right:
                            mouseAction = actionRotateZ;
                            break;
                        default:
                            break;
                    }
                    break;

                case TrackMode.TranslatePoint:
                    switch (args.Button)
                    {
                        case MouseButtons.Left:
                            mouseAction = actionTranslatePointXZ;
                            break;
                        case MouseButtons.Right:
                            mouseAction = actionTranslatePointY;
                            break;
                        default:
                            break;
                    }
                    break;
            }

            // Recording the press point makes the first move measure from the grip position rather
            // than from a stale point.
            lastX = args.X;
            lastY = args.Y;
        }

        public void drop()
        {
            mouseAction = null;
        }

        public void move(MouseEventArgs args)
        {
            if (isEngaged)
            {
                // The handler runs before lastX/lastY are updated, because it treats them as the
                // previous position.
                mouseAction(args);
                lastX = args.X;
                lastY = args.Y;
            }
        }

        public bool isEngaged 
        {
            get { return mouseAction != null; }
        }

        private void actionOrient(MouseEventArgs args)
        {
            distRp = 1f / scene.camera.distanceToObject;
            // WinForms Y grows downward, so dragging up makes lastY - args.Y positive.
            scene.camera.pitchRelTarget(Mathf.Atan((lastY - args.Y) * camSpeedAmp * distRp));
            scene.camera.yawRelTarget(Mathf.Atan((lastX - args.X) * camSpeedAmp * distRp));
        }

        private void actionZoom(MouseEventArgs args)
        {
            // The factor is the ratio of the new Y to the old Y, so it depends on where on screen
            // the drag happens. From 100 to 110 it is 1.1, while the same 10 px from 400 is 1.025.
            // The zero checks rule out dividing by zero and a zero factor.
            if (args.Y != 0 && lastY != 0)
                scene.camera.zoomRelTarget((float)args.Y / lastY);
        }

        private void actionLookAtXZ(MouseEventArgs args)
        {
            distRp = 1f / scene.camera.distanceToObject;
            // Same arithmetic as actionOrient, but the camera turns about its own position instead
            // of about its target.
            scene.camera.pitchRelPosition(Mathf.Atan((lastY - args.Y) * camSpeedAmp * distRp));
            scene.camera.yawRelPosition(Mathf.Atan((lastX - args.X) * camSpeedAmp * distRp));
        }

        private void actionLookAtY(MouseEventArgs args)
        {
            if (args.Y != 0 && lastY != 0)
                scene.camera.zoomRelPosition((float)args.Y / lastY);
        }

        private void actionTranslateXZ(MouseEventArgs args)
        {
            // Doubles the screen delta and maps it through the camera basis. The y component is
            // then cleared, so the item moves only on the horizontal plane whichever way the
            // camera faces.
            Vectorf4d trn = scene.camera.BasisMx * new Vectorf4d(2 * (args.X - lastX), 2 * (lastY - args.Y), 0);
            trn.y = 0;
            scene.SelectedItem.translate(Matrixf4d.translation(trn));
        }

        private void actionTranslateY(MouseEventArgs args)
        {
            // Vertical only, at 2 units per pixel; dragging up raises the item.
            scene.SelectedItem.translate(Matrixf4d.translation(0, 2 * (lastY - args.Y), 0));
        }

        private void actionScaleXZ(MouseEventArgs args)
        {
            // X scales by the ratio of the X positions and Z by the ratio of the Y positions. For
            // example, lastX 200 to 220 gives 1.1. All four zero checks guard the two divisions.
            if (args.X != 0 && args.Y != 0 && lastX != 0 && lastY != 0)
                scene.SelectedItem.scale(Matrixf4d.scaling((float)args.X / lastX, 1, (float)args.Y / lastY));
        }

        private void actionScaleY(MouseEventArgs args)
        {
            // The ratio is inverted compared with the XZ case, so moving up grows the item: Y from
            // 100 to 90 gives about 1.11.
            if (args.Y != 0 && lastY != 0)
                scene.SelectedItem.scale(Matrixf4d.scaling(1, (float)lastY / args.Y, 1));
        }

        private void actionRotateXY(MouseEventArgs args)
        {
            distRp = 1f / scene.camera.distanceToObject;
            camBasis = scene.camera.BasisMx;
            // Two successive rotations: horizontal drag turns about the camera's up axis, and
            // vertical drag turns about its right axis.
            scene.SelectedItem.rotate(Matrixf4d.rotation(Mathf.Atan((args.X - lastX) * 3 * distRp), camBasis * Vectorf4d.Up()));
            scene.SelectedItem.rotate(Matrixf4d.rotation(Mathf.Atan((args.Y - lastY) * 3 * distRp), camBasis * Vectorf4d.Right()));
        }

        private void actionRotateZ(MouseEventArgs args)
        {
            distRp = 1f / scene.camera.distanceToObject;
            camBasis = scene.camera.BasisMx;
            // Rolls the item about the camera's back axis, driven by horizontal drag only.
            scene.SelectedItem.rotate(Matrixf4d.rotation(Mathf.Atan((lastX - args.X) * 3 * distRp), camBasis * Vectorf4d.Back()));
        }

        private void actionTranslatePointXZ(MouseEventArgs args)
        {
            // Moves along world X and Z directly, not relative to the camera; dragging down
            // increases Z.
            scene.MeshDesignTool.translate(new Vectorf4d(2 * (args.X - lastX), 0, 2 * (args.Y - lastY)));
        }

        private void actionTranslatePointY(MouseEventArgs args)
        {
            // Vertical only; dragging up gives positive Y.
            scene.MeshDesignTool.translate(new Vectorf4d(0, 2 * (lastY - args.Y), 0));
        }
    }
}
