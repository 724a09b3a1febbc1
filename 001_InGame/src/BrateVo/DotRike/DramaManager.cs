using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using InGame;
using UnityEngine;
using WelneLio.Audio;
using WelneLio.Resource;

namespace BrateVo.DotRike
{
    /// <summary>
    /// Plays the dramas of the masters: the script for the given character, or the one for any character, on a
    /// drama view made for the time it plays.
    /// </summary>
    public class DramaManager
    {
        readonly Func<MasterRepository> _getMasters;
        readonly GameObject _parent;
        readonly IResourceProvider _resourceProvider;
        readonly AudioPlayer _audioPlayer;
        readonly GamePadController _gamePad;

        public DramaManager(Func<MasterRepository> getMasters, GameObject parent, IResourceProvider resourceProvider,
            AudioPlayer audioPlayer, GamePadController gamePad)
        {
            _getMasters = getMasters;
            _parent = parent;
            _resourceProvider = resourceProvider;
            _audioPlayer = audioPlayer;
            _gamePad = gamePad;
        }

        /// <summary>
        /// The prefab path of an actor's portrait, as shown outside a drama.
        /// </summary>
        public string GetActorPortraitPath(string actor)
        {
            return $"Drama/{DramaActorDisplayExtensions.GetPortraitPath(actor, _getMasters().DramaSettingMaster)}";
        }

        /// <summary>
        /// The animator trigger of the face an actor's portrait shows outside a drama.
        /// </summary>
        public string GetActorFacialPath(string actor)
        {
            return DramaActorExtensions.FaceType.Normal.ToString();
        }

        /// <summary>
        /// Plays a drama, which the reader may skip; ends at once when the masters have no such drama.
        /// </summary>
        public Task Play(DramaCategory category, int dramaId, int? characterMasterId, CancellationToken ct)
        {
            var masters = _getMasters();
            var drama = masters.GetDrama((int)category).Dramas.FirstOrDefault(x => x.Id == dramaId);
            var librettos = drama?.Librettos?.ToArray() ?? Array.Empty<DramaLibretto>();
            var libretto = librettos.FirstOrDefault(x => x.CharacterMasterId == characterMasterId)
                ?? librettos.FirstOrDefault(x => x.CharacterMasterId == null);
            if (libretto == null)
            {
                return Task.CompletedTask;
            }

            var view = UnityUtils.CreateUIView(BundlePath.GetDramaView(), _parent);
            return view.GetComponent<DramaView>()
                .Play(drama.Title, libretto, masters.DramaSettingMaster, _resourceProvider, _audioPlayer, _gamePad, true, ct)
                .ContinueWith(_ => UnityEngine.Object.Destroy(view), TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
