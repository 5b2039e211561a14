using UnityEngine;

namespace Brivavel{
    public static class MatrixExtension{
        /// <summary>
        /// Length of each matrix column's upper 3x3 part; a negative scale comes out positive, so use
        /// GetDeterminant to detect mirroring.
        /// </summary>
        public static Vector3 GetScale(this Matrix4x4 mat){
            return new Vector3(Vector3.Magnitude(new Vector3(mat.m00, mat.m10, mat.m20)),
                               Vector3.Magnitude(new Vector3(mat.m01, mat.m11, mat.m21)),
                               Vector3.Magnitude(new Vector3(mat.m02, mat.m12, mat.m22)));
        }

        /// <summary>
        /// Determinant of the upper 3x3 block only; translation is ignored. Example: scale (2,3,-1)
        /// gives -6, negative meaning mirrored.
        /// </summary>
        public static float GetDeterminant(this Matrix4x4 mat){
            return mat.m00 * mat.m11 * mat.m22 + mat.m01 * mat.m12 * mat.m20 + mat.m02 * mat.m10 * mat.m21 -
                   mat.m02 * mat.m11 * mat.m20 - mat.m01 * mat.m10 * mat.m22 - mat.m00 * mat.m12 * mat.m21;
        }
    }
}
