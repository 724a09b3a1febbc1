using UnityEngine;

namespace BrateVo.DotRike
{
    /// <summary>
    /// The number the build machine gives each build, kept as the text resource "BuildNumber".
    /// </summary>
    public static class BuildNumber
    {
        const string ResourceName = "BuildNumber";

        /// <summary>
        /// The build number; "" when the build carries none.
        /// </summary>
        public static string GetBuildNumber()
        {
            var text = Resources.Load<TextAsset>(ResourceName);
            return text == null ? "" : text.text.Trim();
        }
    }
}
