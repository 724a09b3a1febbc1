/*
 * Extends the UI Selectable so that a colour-tint transition also tints other graphics, not only
 * targetGraphic. _targetGraphicType decides the set: every Graphic under this object, only the
 * serialized list, every child except that list, or nothing beyond the target. The set is built
 * lazily through Graphics and rebuilt by ResetGraphics. DoStateTransition lets the base class
 * handle targetGraphic, then cross-fades each other graphic in the set to the state's colour.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike
{
    public class Selectable : UnityEngine.UI.Selectable
    {
        /// <summary>
        ///  遷移先のText,Imageの取得方法
        /// </summary>
        public enum TargetGraphicType
        {
            /// <summary>
            /// 現在のオブジェクト以下全てのGraphic
            /// </summary>
            All,
            /// <summary>
            /// 異動先オブジェクトのTextのみ
            /// </summary>
            TargetOnly,
            /// <summary>
            /// 遷移先オブジェクト + Serialize指定したGraphic
            /// </summary>
            IncludeTarget,
            /// <summary>
            /// Serialize指定したGraphic以外
            /// </summary>
            ExcludeTarget
        }

        /// <summary>
        /// Inspector preset applied by RestButtonColor: white for every interactive state, mid-grey
        /// for disabled, and no fade.
        /// </summary>
        public static ColorBlock DefaultColors = new ColorBlock
        {
            normalColor      = Color.white,
            highlightedColor = Color.white,
            pressedColor     = Color.white,
            selectedColor    = Color.white,
            disabledColor    = new Color(0.5f,0.5f,0.5f),
            colorMultiplier  = 1,
            fadeDuration     = 0,
        };
        
        // 遷移先オブジェクトのTextとImage全般
        [SerializeField] private TargetGraphicType _targetGraphicType;
        /// <summary>
        /// IncludeTarget uses this list as the whole set, and ExcludeTarget removes it from the
        /// list of children.
        /// </summary>
        [SerializeField] private List<UnityEngine.UI.Graphic> _targetGraphics;

        // 最後に変更されたステート
        private SelectionState _state;
        // テキストとイメージは遷移先以下で取得する
        private List< UnityEngine.UI.Graphic> _graphics;
        private List< UnityEngine.UI.Graphic> Graphics
        {
            get
            {
                // Built on first use. For TargetOnly, UpdateGraphics assigns nothing, so the field
                // stays null and is checked again on each access.
                if(_graphics == null) UpdateGraphics();
                return _graphics;
            }
        }

        /// <summary>
        /// targetGraphicの再セットとステートの再遷移
        /// </summary>
        public void ResetGraphics()
        {
            UpdateGraphics();
            // 入力状態の強制更新
            DoStateTransition(currentSelectionState,true);
        }

        /// <summary>
        /// 変更対象UIグラフィックの更新
        /// </summary>
        private void UpdateGraphics()
        {
            // Text,Imageの値を取得
            switch (_targetGraphicType)
            {
                case TargetGraphicType.All:
                    _graphics = new List< UnityEngine.UI.Graphic>();
                    // This includes inactive children and this object's own Graphic;
                    // StartColorTween skips that Graphic if it is targetGraphic.
                    GetComponentsInChildren(true, _graphics);
                    break;
                case TargetGraphicType.IncludeTarget:
                    // Shares the serialized list itself, so later edits to _targetGraphics show up
                    // without a rebuild.
                    _graphics = _targetGraphics;
                    break;
                case TargetGraphicType.ExcludeTarget:
                    var allGrpahics = new List< UnityEngine.UI.Graphic>();
                    GetComponentsInChildren(true, allGrpahics);
                    _graphics = allGrpahics.Except(_targetGraphics).ToList();
                    break;
            }
        }
        
        /// <summary>
        /// 入力状態でトランジション
        /// </summary>
        /// <param name="state">ステート</param>
        /// <param name="instant">すぐに色を変更するかのフラグ</param>
        protected override void DoStateTransition(SelectionState state, bool instant)
        {
            // 遷移前の一時保存
            _state = state;
            // The base class applies the tint, sprite swap or animation to targetGraphic itself;
            // the code below only handles the extra graphics.
            base.DoStateTransition(state, instant);

            Color tintColor;

            switch (state)
            {
                case SelectionState.Normal:
                    tintColor = colors.normalColor;
                    break;
                case SelectionState.Highlighted:
                    tintColor = colors.highlightedColor;
                    break;
                case SelectionState.Pressed:
                    tintColor = colors.pressedColor;
                    break;
                case SelectionState.Disabled:
                    tintColor = colors.disabledColor;
                    break;
                case SelectionState.Selected:
                    tintColor = colors.selectedColor;
                    break;
                default:
                    // States without a matching colour tint black.
                    tintColor = Color.black;
                    break;
            }
            
            // Tweens start only while the object is active in the hierarchy, and only for the
            // ColorTint transition.
            if (gameObject.activeInHierarchy)
            {
                switch (transition)
                {
                    case Selectable.Transition.ColorTint:
                        // colorMultiplier scales every channel, alpha included: a disabled grey of
                        // 0.5 with a multiplier of 2 becomes 1.0.
                        StartColorTween(tintColor * colors.colorMultiplier, instant);
                        break;
                }
            }
        }

        private void StartColorTween(Color targetColor, bool instant)
        {
            if (_targetGraphicType == TargetGraphicType.TargetOnly)
                return;

            if (Graphics != null && Graphics.Any())
            {
                foreach (var graphic in Graphics)
                {
                    // targetGraphic is skipped because the base transition has already tinted it.
                    if(graphic != targetGraphic) StartColorTweenInternal(graphic, targetColor, instant);
                }
            }
        }

        private void StartColorTweenInternal(UnityEngine.UI.Graphic graphic, Color targetColor, bool instant)
        {
            if (graphic == null)
                return;

            // The target alpha is scaled by the renderer's current alpha, so a graphic faded to
            // 0.5 gets 0.5 × the state alpha instead of turning opaque.
            var alpha = graphic.canvasRenderer.GetAlpha();
            targetColor.a *= (float)alpha;
            graphic.CrossFadeColor(targetColor, instant ? 0f : colors.fadeDuration, true, true);
        }
        
        private void TriggerAnimation(string triggername)
        {
            if (animator == null || !animator.enabled || !animator.isActiveAndEnabled || animator.runtimeAnimatorController == null || string.IsNullOrEmpty(triggername) )
                return;

            // The four triggers are cleared before the requested one is set, so that only it is
            // pending.
            animator.ResetTrigger(animationTriggers.normalTrigger);
            animator.ResetTrigger(animationTriggers.pressedTrigger);
            animator.ResetTrigger(animationTriggers.highlightedTrigger);
            animator.ResetTrigger(animationTriggers.disabledTrigger);
        
            animator.SetTrigger(triggername);
        }
        
        [ContextMenu("Reset Color")]
        public void RestButtonColor()
        {
            // Assigning the ColorBlock struct copies it, so editing colors afterwards does not
            // change DefaultColors.
            transition = Transition.ColorTint;
            colors = DefaultColors;
        }
    }
}
