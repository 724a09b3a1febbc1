namespace WelneLio.Timer
{
    /// <summary>
    /// What an interval loop does when its updater throws. Ignore is the default value.
    /// </summary>
    public enum ErrorHandlingMethod
    {
        Ignore = 0,
        End,
        Retry,
    }
}
