/*
 * Shows one footer hint: a gamepad button icon beside a text label. Initialize picks the icon for
 * the given button and sets the label; SetColor gives the icon and the text the same tint.
 */
using System;
using WelneLio.UI.Controls;
using BrateVo.DotRike.UI;
using UnityEngine;
using UnityEngine.UI;
using UO = UnityEngine.Object;

namespace BrateVo.DotRike.Pages.Dungeon
{
    public class DungeonFooterContent : AsyncFrameworkElement
    {
        [SerializeField]
        private Image _iconImage;
        [SerializeField]
        private Text _text;

        public void Initialize(GamePadController.ButtonType btnNo, string text)
        {
            _iconImage.SetGamePadIconImage(btnNo);
            _text.text = text;
        }

        public void SetColor(Color color)
        {
            _iconImage.color = color;
            _text.color = color;
        }
    }
}
