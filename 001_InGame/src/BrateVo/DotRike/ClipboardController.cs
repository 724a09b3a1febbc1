/*
 * Forwards clipboard copies to an AndroidClipboardController created in the constructor. The null
 * check makes CopyToClipboard do nothing if that field is unset.
 */
using UnityEngine;

namespace BrateVo.DotRike
{
    public class ClipboardController : IClipboardController
    {
        public ClipboardController()
        {
            _iClipboardController = new AndroidClipboardController();
        }

        public void CopyToClipboard(string text)
        {
            if (_iClipboardController != null)
            {
                _iClipboardController.CopyToClipboard(text);
            }
        }

        private IClipboardController _iClipboardController;
    }
}
