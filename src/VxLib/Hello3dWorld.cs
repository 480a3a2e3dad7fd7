/*
 * Builds a demo scene with a fixed camera and one small object made of capsules. The base
 * constructor gets the camera, built from a frustum, an eye point at (200, 200, 500) and a target
 * at the origin. resetScene then empties the scene's items and adds a flattened capsule labelled
 * "Mickey". It gives that capsule two smaller capsules as children and selects it. Because it
 * clears first, resetScene can be called again to rebuild the same content.
 */
namespace Vectrix3D.VxLib
{
	public class Hello3dWorld : Scene
	{
        Capsule mickey;
        public Hello3dWorld()
            : base(new Camera(new Frustum(new Viewspace(398.0f, 323.0f, -1.0f, -2000.0f), -500.0f),
                              new Pointf4d(200.0f, 200.0f, 500.0f),
                              Pointf4d.Origo()))
		{ 
            sceneTitle = "Hello 3D-world";
            // The title is set before the reset, and the reset is the only place the items are
            // made.
            resetScene();
        }

        public void resetScene()
        {
            clearScene();

            mickey = new Capsule(12, 12, 1.0f, Primitive.SeamType.Closed);
            mickey.applyTransform(Matrixf4d.scaling(new Vectorf4d(80.0f, 80.0f, 40.0f)));
            mickey.properties["label"].Value = "Mickey";

            Items.addItem(mickey);

            Capsule leftEar = new Capsule(7, 7, 40.0f, Primitive.SeamType.Closed);
            leftEar.translate(Matrixf4d.translation(new Pointf4d(60.0f, 70.0f, 0.0f)));
            leftEar.properties["label"].Value = "left ear";

            // Each ear is added to the capsule rather than to Items, so it sits under "Mickey" in
            // the item tree.
            mickey.addItem(leftEar);

            Capsule rightEar = new Capsule(7, 7, 40.0f, Primitive.SeamType.Closed);
            rightEar.translate(Matrixf4d.translation(new Pointf4d(-60.0f, 70.0f, 0.0f)));
            rightEar.properties["label"].Value = "right ear";

            mickey.addItem(rightEar);            

            SelectedItem = mickey;
        }
	}
}
