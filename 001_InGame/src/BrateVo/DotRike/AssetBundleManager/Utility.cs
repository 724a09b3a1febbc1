/*
 * Maps the running platform to its asset bundle folder name: Android, iOS, or Standalone for every
 * other platform, editor included.
 */
using UnityEngine;

namespace BrateVo.DotRike.AssetBundleManager
{
    public static class Utility
    {
        /// <summary>
        /// The folder under StreamingAssets/AssetBundles that holds this platform's bundles.
        /// </summary>
        public static string GetPlatformName()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    return "Android";
                case RuntimePlatform.IPhonePlayer:
                    return "iOS";
                default:
                    return "Standalone";
            }
        }
    }
}
