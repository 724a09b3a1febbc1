/*
 * Extends the Unity toggle so one tint reaches a chosen set of child graphics, and on and off show
 * through alpha and sprite swaps. UpdateGraphics builds the graphic list from the target type, and
 * the Graphics property builds it on first use. Each state transition runs the base tint on
 * targetGraphic, records the state, then tweens every other listed graphic. Check and toggle
 * graphics among them get the tint's alpha when on and zero when off. The value change listener,
 * added in OnEnable and removed in OnDisable, fades toggle graphics outside the list and swaps the
 * sprite.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike
{
  /// <summary>
  /// 標準Toggleに以下の機能を追加したToggle
  /// ・ON/OFFに応じて画像を切り替える
  /// ・色変更の対象となるGraphicを指定する
  /// </summary>
  [AddComponentMenu("UI/OcToggle")]
  public class Toggle : UnityEngine.UI.Toggle
  {
    [System.Serializable]
    private struct SwapSpriteProperty
    {
      [SerializeField] private Image _target;
      [SerializeField] private Sprite _on;
      [SerializeField] private Sprite _off;

      public Image Target
      {
        get { return this._target; }
        set { this._target = value; }
      }

      public Sprite On
      {
        get { return this._on; }
        set { this._on = value; }
      }

      public Sprite Off
      {
        get { return this._off; }
        set { this._off = value; }
      }
    }

    public enum TargetGraphicType
    {
      All,
      TargetOnly,
      IncludeTarget,
      ExcludeTarget,
    }

    /// <summary>
    /// TargetOnly makes StartColorTween do nothing, leaving only the base tint on targetGraphic.
    /// </summary>
    [SerializeField] private SwapSpriteProperty _swapSprite;
    [SerializeField] private TargetGraphicType _targetGraphicType;

    [SerializeField] private List<Graphic> _targetGraphics;
    [SerializeField] private List<Graphic> _toggleGraphics;

    [SerializeField] private Color _offColorMultiplier = new Color(1.0f, 1.0f, 1.0f, 1.0f);

    //カラーブロックのデフォルト値
    public static ColorBlock DefaultColors = new ColorBlock()
    {
      normalColor = Color.white,
      highlightedColor = Color.white,
      pressedColor = new Color(0.7f, 0.7f, 0.7f),
      selectedColor = Color.white,
      disabledColor = new Color(0.5f, 0.5f, 0.5f),
      colorMultiplier = 1.0f,
      fadeDuration = 0.0f,
    };

    /// <summary>
    /// Last state seen by DoStateTransition; ResetGraphics replays it, and a Disabled state makes
    /// tweens instant.
    /// </summary>
    private Selectable.SelectionState _state;
    private List<Graphic> _graphics;

    /// <summary>
    /// 更新対象のイメージリスト
    /// </summary>
    private List<Graphic> Graphics
    {
      get
      {
        // Rebuilt only while null; for TargetOnly UpdateGraphics sets nothing, so it stays null
        // and is retried on each access.
        if (this._graphics == null)
        {
          UpdateGraphics();
        }

        return this._graphics;
      }
    }

    protected override void OnEnable()
    {
      base.OnEnable();

      // UnityのNormalColor参照バグ対応
      PlayEffect(true);

      // ON/OFFによる画像変更
      onValueChanged.AddListener(this.SetIsOnChanged);
    }

    protected override void Start()
    {
      base.Start();

      // UnityのNormalColor参照バグ対応
      PlayEffect(true);
      // Applies the current isOn once at start, since the listener added in OnEnable only fires on
      // later changes.
      SetIsOnChanged(isOn);
    }

    protected override void OnDisable()
    {
      // Removes the listener added in OnEnable, so each enable leaves exactly one registered.
      base.OnDisable();

      // ON/OFFによる画像変更
      onValueChanged.RemoveListener(this.SetIsOnChanged);
    }

    private void SetIsOnChanged(bool isOn)
    {
      if (this._toggleGraphics != null)
      {
        foreach (var toggleGraphic in this._toggleGraphics)
        {
          // Graphics in the list get their alpha from the color tween instead; the others fade
          // instantly to 1 when on and 0 when off.
          if (Graphics == null || Graphics.Contains(toggleGraphic) == false)
          {
            toggleGraphic.CrossFadeAlpha(isOn ? 1f : 0f, 0, true);
          }
        }
      }

      // Both sprites must be set; with either missing, the image keeps its current sprite.
      if (_swapSprite.On != null && _swapSprite.Off != null)
      {
        SwapSprite(isOn);
      }
    }

    void OnTransformChildrenChanged()
    {
      // Child changes rebuild the list and reapply the last state at once, so new children take
      // the current tint.
      ResetGraphics();
    }

    /// <summary>
    /// チェックボックスを更新する
    /// </summary>
    public void ResetGraphics()
    {
      UpdateGraphics();
      DoStateTransition(this._state, true);
    }

    /// <summary>
    /// チェックボックスのリストを取得する
    /// </summary>
    private void UpdateGraphics()
    {
      switch (this._targetGraphicType)
      {
        case TargetGraphicType.All:
        {
          this._graphics = new List<Graphic>();
          GetComponentsInChildren(true, this._graphics);
        }
          break;
        case TargetGraphicType.IncludeTarget:
        {
          // Shares the serialized list itself rather than a copy.
          this._graphics = this._targetGraphics;
        }
          break;
        case TargetGraphicType.ExcludeTarget:
        {
          var comps = new List<Graphic>();
          GetComponentsInChildren(true, comps);
          // All children, inactive ones included, minus the targets; Except also drops duplicates.
          this._graphics = comps.Except(_targetGraphics).ToList();
        }
          break;
      }
    }

    public void SetPressedColor(bool isPressed)
    {
      if (this.IsInteractable())
      {
        // Tweens only the listed graphics, not targetGraphic, and only while interactable.
        StartColorTween(isPressed ? this.colors.pressedColor : this.colors.normalColor, false);
      }
    }

    protected override void DoStateTransition(
        Selectable.SelectionState state,
        bool instant)
    {
      // Stored before tweening so StartColorTweenInternal sees the new state when choosing its
      // duration.
      this._state = state;

      //デフォルト状態遷移
      base.DoStateTransition(state, instant);

      Color armedColor;
      switch (state)
      {
        case Selectable.SelectionState.Normal:
          armedColor = this.colors.normalColor;
          break;
        case Selectable.SelectionState.Highlighted:
          armedColor = this.colors.highlightedColor;
          break;
        case Selectable.SelectionState.Pressed:
          armedColor = this.colors.pressedColor;
          break;
        case Selectable.SelectionState.Disabled:
          armedColor = this.colors.disabledColor;
          break;
        case Selectable.SelectionState.Selected:
          armedColor = this.colors.selectedColor;
          break;
        default:
          armedColor = Color.black;
          break;
      }

      // Only a ColorTint transition on an active object tints the list; e.g. pressed 0.7 grey with
      // multiplier 1 gives 0.7 grey.
      if (gameObject.activeInHierarchy &&
          transition == Transition.ColorTint)
      {
        // 状態に応じて色を設定する
        StartColorTween(armedColor * this.colors.colorMultiplier, instant);
      }
    }

    private void SwapSprite(bool isOn)
    {
      Image image = _swapSprite.Target;

      if (image == null)
      {
        // With no explicit target, falls back to an Image on targetGraphic.
        image = this.targetGraphic.GetComponent<Image>();
      }

      if (image != null)
      {
        image.sprite = isOn ? _swapSprite.On : _swapSprite.Off;
      }
    }

    private void PlayEffect(bool instant)
    {
      StartColorTween(this.colors.normalColor, instant);
    }

    private void StartColorTween(Color targetColor, bool instant)
    {
      if (this._targetGraphicType == TargetGraphicType.TargetOnly)
      {
        return;
      }

      // An empty list returns early.
      if ((this.Graphics == null || this.Graphics.Any()) == false)
      {
        return;
      }

      foreach (var graphic in this.Graphics)
      {
        // targetGraphic is skipped because the base transition already tints it.
        if (graphic != this.targetGraphic)
        {
          this.StartColorTweenInternal(graphic, targetColor, instant);
        }
      }
    }

    private void StartColorTweenInternal(Graphic graphic, Color targetColor, bool instant)
    {
      if (graphic == null)
      {
        return;
      }

      // A Disabled state applies at once, as does any instant request.
      var duration =
          instant || this._state == Selectable.SelectionState.Disabled ? 0f : this.colors.fadeDuration;

      var tintAlpha = targetColor.a;
      var alpha = graphic.canvasRenderer.GetAlpha();
      // Keeps the renderer's current alpha for other graphics, so one faded out elsewhere stays
      // hidden. For example, alpha 0 times any tint gives 0.
      targetColor.a *= alpha;
      if (IsToggleGraphic(graphic))
      {
        // The check graphic and the toggle graphics are shown only while on, with the tint's own
        // alpha, so one turned off comes back. Without this, the tint would bring the check mark
        // back when off.
        targetColor.a = this.isOn ? tintAlpha : 0f;
      }
      else if (_toggleGraphics != null&&
               _toggleGraphics.Contains(graphic))
      {
        targetColor.a = this.isOn ? tintAlpha : 0f;
      }

      graphic.CrossFadeColor(targetColor, duration, true, true);
    }

    /// <summary>
    /// Toggle自身および、Toggleの子供のGraphicの場合、trueを返す
    /// NOTE: IsCheck状態でtargetを見えないようにしているので、それを防ぐ
    /// </summary>
    private bool IsToggleGraphic(Graphic target)
    {
      if (this.graphic == null)
      {
        return false;
      }

      // True for the check graphic itself and any of its descendants, inactive ones included.
      return graphic.GetComponentsInChildren<Graphic>(true).Any(x => x == target);
    }

    [ContextMenu("Reset Color")]
    public void RestButtonColor()
    {
      // Context menu helper that restores color tint and DefaultColors, including zero fade time.
      this.transition = Transition.ColorTint;
      this.colors = DefaultColors;
    }
  }
}
