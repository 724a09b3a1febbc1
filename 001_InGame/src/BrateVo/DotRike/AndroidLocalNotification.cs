/*
 * Schedules and cancels Android local notifications through a Java plugin object that each call
 * creates and disposes.
 */
using System;
using UnityEngine;

namespace BrateVo.DotRike
{
    /// <summary>
    /// LocalNotifiaction用のプラグインを提供する。
    /// </summary>
    public class AndroidLocalNotification : ILocalNotification
    {
	    public AndroidLocalNotification()
        {
        }

        public void BadgeClear()
        {
        }

        public void Cancel(DateTimeOffset fireDate)
        {
            using var ln = new AndroidJavaObject("jp.bratevo.localnotification.LocalNotification");
            var unixTime = fireDate.ToUnixTime();
            ln.Call("cancelNotification", (int)unixTime);
        }

        public void Schedule(DateTimeOffset fireDate, string message)
        {
            using var ln = new AndroidJavaObject("jp.bratevo.localnotification.LocalNotification");
            var unixTime = fireDate.ToUnixTime();
            // The fire time's Unix value cast to int doubles as the notification id, so Cancel
            // with the same fireDate targets this notification; the title is the app's product
            // name.
            ln.Call("sendNotification", Application.productName, message, unixTime, (int)unixTime);
        }
    }
}
