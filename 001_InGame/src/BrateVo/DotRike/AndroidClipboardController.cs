/*
 * Copies text to the Android clipboard by creating a Java helper object through JNI and calling
 * its CopyToClipboard method, then disposing the wrapper.
 */
using UnityEngine;

namespace BrateVo.DotRike
{
    public class AndroidClipboardController : IClipboardController
    {
        public void CopyToClipboard(string text)
        {
            using (AndroidJavaObject clipboardUtils = new AndroidJavaObject("jp.bratevo.clipboardutils.ClipboardController"))
            {
                // オブジェクトの破棄はusing側で行う
                clipboardUtils.Call("CopyToClipboard", text);
            }
        }
    }
}
