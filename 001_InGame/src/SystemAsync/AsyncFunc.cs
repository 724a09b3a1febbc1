using System.Threading;
using System.Threading.Tasks;

namespace SystemAsync
{
    /// <summary>
    /// Takes the token so that a caller can cancel the work it starts.
    /// </summary>
    public delegate Task<T> AsyncFunc<T>(CancellationToken ct);
}
