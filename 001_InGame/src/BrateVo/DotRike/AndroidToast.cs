/*
 * Shows a short Android toast with the given text after logging it; on other platforms only the
 * log happens. The JNI chain goes from UnityPlayer's current activity to its application context,
 * wraps the text in a java.lang.String, and calls Toast.makeText with LENGTH_SHORT and then show.
 * Each Java reference sits in its own using block, so it is disposed as soon as the toast has been
 * shown.
 */
using System;
using UnityEngine;

namespace BrateVo.DotRike
{
    public static class AndroidToast
    {
        public static void ShowToast(string toastString)
        {
            ConditionalDebug.Log("ShowToast: " + toastString);

            if (Application.platform == RuntimePlatform.Android)
            {
                using (
                var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer")
                )
                {
                    using (
                    var activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity")
                    )
                    {
                        using (
                        var context = activity.Call<AndroidJavaObject>("getApplicationContext")
                        )
                        {
                            using (
                            var Toast = new AndroidJavaClass("android.widget.Toast")
                            )
                            {
                                // The text is passed as an explicit Java String object to fill
                                // makeText's CharSequence parameter.
                                using (
                                var javaString = new AndroidJavaObject("java.lang.String", toastString)
                                )
                                {
                                    using (
                                    var toast = Toast.CallStatic<AndroidJavaObject>("makeText", context, javaString, Toast.GetStatic<int>("LENGTH_SHORT"))
                                    )
                                    {
                                        toast.Call("show");
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
