using System.Threading;
using System.Threading.Tasks;
using WelneLio.UI.Controls;

namespace BrateVo.DotRike
{
    /// <summary>
    /// Lets a view play a drama through the scene's DramaManager, found in its data bag.
    /// </summary>
    public static class DramaConsumerExtensions
    {
        public static Task PlayDrama(this IDramaConsumer consumer, DramaCategory category, int dramaId,
            int? characterMasterId = null, CancellationToken ct = default(CancellationToken))
        {
            return ((IComposite)consumer).GetDataBagValue<DramaManager>().Play(category, dramaId, characterMasterId, ct);
        }
    }
}
