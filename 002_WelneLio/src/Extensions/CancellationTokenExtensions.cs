using System.Threading;

namespace WelneLio
{
    public static class CancellationTokenExtensions
    {
        /// <summary>
        /// A source that is cancelled with the token. Cancelling the source leaves the token as it
        /// is.
        /// </summary>
        public static CancellationTokenSource ToCancellationTokenSourceOneWay(this CancellationToken token)
        {
            return CancellationTokenSource.CreateLinkedTokenSource(token);
        }
    }
}
