namespace GeneratedCommon.Api
{
    public enum ApplicationErrorType
    {
        InvalidRequestValue,
        Unauthorized,
    }

    /// <summary>
    /// An error the application reports to the user, with its kind.
    /// </summary>
    public class ApplicationException : System.Exception
    {
        public ApplicationErrorType ErrorType { get; }

        public ApplicationException(ApplicationErrorType errorType, string message)
            : base(message)
        {
            ErrorType = errorType;
        }
    }
}
