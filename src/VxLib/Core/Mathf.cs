/*
 * Wraps System.Math calls in float signatures so callers need no casts, and adds float circle
 * constants and small helpers for clamping, swapping and parity. The float versions compute in
 * double and round the result to float.
 */
using System;

namespace Vectrix3D.VxLib
{
    /// <summary>
    /// Float versions of the System.Math functions.
    /// </summary>
    public static class Mathf
    {
        public static float Sin(float a) { return (float)Math.Sin(a); }
        public static float Cos(float a) { return (float)Math.Cos(a); }
        public static float Atan(float a) { return (float)Math.Atan(a); }
        public static float Sqrt(float a) { return (float)Math.Sqrt(a); }
        public static float Pow(float x, float y) { return (float)Math.Pow(x, y); }
        public static float Exp(float a) { return (float)Math.Exp(a); }
        /// <summary>
        /// The value comes first and the base second: Log(8, 2) gives 3.
        /// </summary>
        public static float Log(float a, float newBase) { return (float)Math.Log(a, newBase); }
        public static float Abs(float a) { return Math.Abs(a); }
        public static float Min(float a, float b) { return Math.Min(a, b); }
        public static float Max(float a, float b) { return Math.Max(a, b); }
        /// <summary>
        /// Returns -1, 0 or 1 as a float, and Signi returns the same as an int; Math.Sign throws
        /// for NaN.
        /// </summary>
        public static float Sign(float a) { return Math.Sign(a); }
        public static int Signi(float a) { return Math.Sign(a); }
        /// <summary>The integer part, rounded toward zero.</summary>
        public static int Truncate(float a) { return (int)a; }
    }

    public static class Const
    {
        public const float PI = (float)Math.PI;
        public const float TWO_PI = 2 * PI;
        public const float HALF_PI = PI / 2;
    }

    public static class Utils
    {
        /// <summary>
        /// Example: clampi(12, 0, 10) gives 10 and clampi(-3, 0, 10) gives 0.
        /// </summary>
        public static int clampi(int value, int min, int max) { return value < min ? min : value > max ? max : value; }
        public static float clampf(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
        public static void swap<T>(ref T a, ref T b) { T t = a; a = b; b = t; }
        /// <summary>
        /// Works for negative values too: -3 % 2 is -1, which is not zero, so -3 is odd.
        /// </summary>
        public static bool isEven(int value) { return value % 2 == 0; }
    }
}
