/*
 * Holds at most one Shape. push disposes any earlier one before storing the new one, and pop
 * returns the result of clone() rather than the stored shape itself.
 */
using Vectrix3D.VxLib;

namespace Vectrix3D
{
    public static class ClipBoard
    {
        static Shape shape = null;

        public static void push(Shape s)
        {
            clear();
            shape = s;
        }

        public static Shape pop()
        {
            // Call only when hasObject is true; with nothing stored, clone() is called on a null
            // reference.
            return shape.clone();
        }

        public static bool hasObject()
        {
            return shape != null;
        }

        public static void clear()
        {
            if (shape != null)
            {
                shape.Dispose();
                shape = null;
            }
        }
    }
}
