using UnityEngine;

namespace GeneratedCommon
{
    public static class Utils
    {
        public static Vector3 SubstituteZ(Vector3 v, float z)
        {
            return new Vector3(v.x, v.y, z);
        }
    }
}
