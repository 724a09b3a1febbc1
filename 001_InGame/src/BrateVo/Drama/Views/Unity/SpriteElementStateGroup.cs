/*
 * An element state group that also holds a sprite array and applies face sprites on state changes.
 * Face types become state names through ToElementStateName, and blinking uses FaceType.None. A
 * repeated state name is ignored, and while no sprites are set only the name is stored.
 */
using UnityEngine;
using UnityEngine.UI;
using BrateVo.DotRike;
using static BrateVo.DotRike.DramaActorExtensions;

namespace BrateVo.Drama.Views.Unity
{
    /// <summary>
    /// Spriteを持つElementStateGroup
    /// </summary>
    public class SpriteElementStateGroup : ElementStateGroup
    {
        [SerializeField]
        private Sprite[] _sprites;

        /// <summary>
        /// Last state name seen; it starts empty, so the first non-empty state is always applied.
        /// </summary>
        private string _state = "";

        /// <summary>
        /// Spriteを取得する
        /// </summary>
        public Sprite[] GetSprites()
        {
            return _sprites;
        }

        /// <summary>
        /// Spriteを設定する
        /// </summary>
        public void SetSprites(Sprite[] sprites)
        {
            _sprites = sprites;
        }

        /// <summary>
        /// 瞬き状態にする
        /// </summary>
        [ContextMenu("Blink")]
        public void SetBlink()
        {
            SetFaceType(FaceType.None);
        }

        /// <summary>
        /// 指定されてステートにする
        /// </summary>
        public void SetFaceType(FaceType faceType)
        {
            OnStateChanged(faceType.ToElementStateName());
        }

        protected override void OnStateChanged(string state)
        {
            base.OnStateChanged(state);

            // The base class is notified on every call, but sprites change only when the name
            // differs from the last one.
            if (_state == state)
            {
                return;
            }
            // The name is stored before the sprite check. Sprites set later therefore appear only
            // after the state changes again.
            _state = state;

            if (_sprites == null)
            {
                return;
            }

            SetFaceState(state, _sprites, this.gameObject);
        }
    }
}
