/*
 * Shows a game pad button icon in a guide view; when the view takes part in layout, it is moved to
 * first sibling so it lays out ahead of its siblings.
 */
using System;
using InGame;
using WelneLio.UI.Controls;
using BrateVo.DotRike.UI;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace BrateVo.DotRike
{
  public class GamePadGuideView : CommonView
  {
    [SerializeField]
    private LayoutElement _layout;

    [SerializeField]
    private Image _iconImage;

    public void SetButtonImage(GamePadController.ButtonType btnNo, bool ignoreLayout = true)
    {
      _iconImage.SetGamePadIconImage(btnNo);

      _layout.ignoreLayout = ignoreLayout;
      if (ignoreLayout == false)
      {
        transform.SetAsFirstSibling();
      }
    }
  }
}
