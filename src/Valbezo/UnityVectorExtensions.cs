using UnityEngine;

namespace Valbezo
{
    public static class UnityVector3Extensions
    {
        #region Operators

        /// <summary>
        /// Calculate the vector3 built from this.x*otherVec3.x , this.y*otherVec3.y, this.z*otherVec3.z
        /// </summary>
        public static Vector3 MultiplyCoordinates(this Vector3 vec3, Vector3 otherVec3) {
            return new Vector3(vec3.x*otherVec3.x, vec3.y*otherVec3.y, vec3.z*otherVec3.z);
        }

        #endregion

        #region Get Vector2

        public static Vector2 XY(this Vector3 vec3) { return new Vector2(vec3.x,vec3.y); }
        public static Vector2 YX(this Vector3 vec3) { return new Vector2(vec3.y,vec3.x); }

        public static Vector2 XZ(this Vector3 vec3) { return new Vector2(vec3.x,vec3.z); }
        public static Vector2 ZX(this Vector3 vec3) { return new Vector2(vec3.z,vec3.x); }

        public static Vector2 YZ(this Vector3 vec3) { return new Vector2(vec3.y,vec3.z); }
        public static Vector2 ZY(this Vector3 vec3) { return new Vector2(vec3.z,vec3.y); }
        #endregion

        #region Misc.
        /// <summary>
        /// Alpha is set to 1.
        /// </summary>
        public static Color ToColor(this Vector3 vec3) { return new Vector4(vec3.x,vec3.y,vec3.z,1); }
        public static Color ToColor(this Vector3 vec3,float alpha) { return new Vector4(vec3.x,vec3.y,vec3.z,alpha); }
        #endregion
    }

    public static class UnityVector4Extensions
    {
        /// <summary>
        /// Get component X,Y,Z
        /// </summary>
        public static Vector3 XYZ(this Vector4 vec4)
        {
            return new Vector3(vec4.x, vec4.y, vec4.z);
        }


        /// <summary>
        /// Get vector as a Color (X,Y,Z,W as R,G,B,A)
        /// </summary>
        public static Color ToColor(this Vector4 vec4)
        {
            return new Color(vec4.x, vec4.y, vec4.z, vec4.w);
        }
    }


    public static class UnityColorExtensions
    {
        /// <summary>
        /// Get color as a Vector4 (RGBA order)
        /// </summary>
        public static Vector4 RGBA(this Color color)
        {
            return new Vector4(color.r, color.g, color.b, color.a);
        }

        /// <summary>
        /// Get color as a Vector3 (RGB order)
        /// </summary>
        public static Vector3 RGB(this Color color)
        {
            return new Vector3(color.r, color.g, color.b);
        }

    }
}
