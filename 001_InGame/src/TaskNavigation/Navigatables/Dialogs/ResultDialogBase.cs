namespace TaskNavigation.Navigatables.Dialogs
{
    /// <summary>
    /// A dialog that closes with a result of <typeparamref name="TResult"/>; closing it without one
    /// gives default.
    /// </summary>
    public abstract class ResultDialogBase<TResult> : DialogBase
    {
        public void Close(TResult result)
        {
            CloseWith(result);
        }
    }
}
