namespace BrateVo.DotRike
{
    /// <summary>
    /// Copies text to the device's clipboard.
    /// </summary>
    public interface IClipboardController
    {
        void CopyToClipboard(string text);
    }
}
