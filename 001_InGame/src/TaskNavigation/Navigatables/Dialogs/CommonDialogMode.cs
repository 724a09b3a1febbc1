namespace TaskNavigation.Navigatables.Dialogs
{
    /// <summary>
    /// Which buttons a common dialog shows. Ok shows the positive button alone, BackOnly the close
    /// button alone, CancelableOk the close and positive buttons; the others ask a question with the
    /// negative and positive buttons (Large with room for a long message).
    /// </summary>
    public enum CommonDialogMode
    {
        Ok,
        OkCancel,
        YesNo,
        YesCancel,
        YesOrNo,
        NoAndYes,
        DoYouWantTo,
        CancelableOk,
        BackOnly,
        Large,
    }
}
