/*
 * Interpolates Unity 4x4 matrices entry by entry, and registers itself as the native Evaluation
 * for Matrix4x4 from its static constructor. Calling the empty Initialize runs that static
 * constructor before any matrix evaluation is requested.
 */
using UnityEngine;

namespace Brineria.Motion
{
    public sealed class Matrix4x43Evaluation : Brineria.Motion.Evaluation<UnityEngine.Matrix4x4>
    {
        public Matrix4x43Evaluation()
        {
        }
        
        static Matrix4x43Evaluation()
        {
            Evaluation<Matrix4x4>.native = new Matrix4x43Evaluation();
        }
        
        public static void Initialize()
        {
        }

        /// <summary>
        /// Each of the 16 entries moves linearly by t with no clamping: m00 going from 0 to 2 gives
        /// 1 at t 0.5 and 3 at t 1.5. x is a value copy, so the caller's matrix is unchanged.
        /// </summary>
        public override Matrix4x4 Evaluate(Matrix4x4 x, Matrix4x4 y, float t)
        {
            x.m00 += (y.m00 - x.m00) * t;
            x.m01 += (y.m01 - x.m01) * t;
            x.m02 += (y.m02 - x.m02) * t;
            x.m03 += (y.m03 - x.m03) * t;
            x.m10 += (y.m10 - x.m10) * t;
            x.m11 += (y.m11 - x.m11) * t;
            x.m12 += (y.m12 - x.m12) * t;
            x.m13 += (y.m13 - x.m13) * t;
            x.m20 += (y.m20 - x.m20) * t;
            x.m21 += (y.m21 - x.m21) * t;
            x.m22 += (y.m22 - x.m22) * t;
            x.m23 += (y.m23 - x.m23) * t;
            x.m30 += (y.m30 - x.m30) * t;
            x.m31 += (y.m31 - x.m31) * t;
            x.m32 += (y.m32 - x.m32) * t;
            x.m33 += (y.m33 - x.m33) * t;
            return x;
        }
    }
}
