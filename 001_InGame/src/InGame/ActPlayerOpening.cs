/*
 * Runs the dungeon opening. Run hands RunIterator to the system's opening runner with the
 * constructor's cancellation token. RunIterator starts the title music and plays opening drama 10
 * with the token it is given. The constructor also builds a black 40x40 mask on the map layer,
 * scaled by 100, with fade coroutines that lerp its alpha over 0.9 seconds. The act is not
 * recorded.
 */
using System.Collections;
using System.Threading;
using BrateVo.DotRike.ResourceModel;
using UnityEngine;

namespace InGame
{
    public class ActPlayerOpening : ActPlayerBase
    {
        private GameObject _mask;
        private CancellationToken _ct;

        /// <summary>
        /// Not an override; it always reports OpeningFinished.
        /// </summary>
        public ActUpdateResultType ResultType
        {
            get { return ActUpdateResultType.OpeningFinished; }
        }

        public ActPlayerOpening(Player player, CancellationToken ct) : base(player)
        {
            _ct = ct;
            _mask = UnityUtils.Create(BundlePath.GetBlack40x40(), LayerManager.GetLayer("Map Layer"));
            _mask.ScaleBy(100);
        }

        protected override IEnumerator Run(MainSystem sys)
        {
            // The system passes its own token into the lambda, and that token reaches the drama.
            yield return sys.OpeningAsync(ct => RunIterator(sys, ct), _ct);
        }

        /// <summary>
        /// ダンジョン開始演出.
        /// </summary>        
        private IEnumerator RunIterator(MainSystem sys, CancellationToken ct)
        {
            sys.Play(Musics.BgmTitle);
            yield return sys.PlayOpeningDrama(10, ct);
        }

        private IEnumerator FadeOut()
        {
            yield return CAction.Lerp(0.9f, 0, 1, a => _mask.SetAlpha(a));
        }
        
        private IEnumerator FadeIn()
        {
            yield return CAction.Lerp(0.9f, 1, 0, a => _mask.SetAlpha(a));
        }

        public override PlayerActRecord ToPlayerActRecord()
        {
            return PlayerActRecord.Discard;
        }
    }
}
