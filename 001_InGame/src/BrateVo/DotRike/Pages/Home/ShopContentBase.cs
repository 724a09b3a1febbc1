/*
 * Holds the widgets that shop list entries share, namely the thumbnail image, the name text and
 * the new-icon image. It also holds the protected setters that ShopContent and MedalShopContent
 * call to draw them.
 */
using GeneratedCommon;
using GeneratedCommon.Data;
using BrateVo.DotRike.Game.Children;
using BrateVo.DotRike.ResourceModel;
using BrateVo.DotRike.UI;
using WelneLio;
using WelneLio.UI.Controls;
using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike.Pages.Home
{
    public class ShopContentBase : CommonButton
    {
        [SerializeField] private Image _thumbnaiImage;
        [SerializeField] private Text _nameText;
        [SerializeField] private Image _newIconImage;

        /// <summary>
        /// SetItemIcon picks the image from the item category and the image id.
        /// </summary>
        protected void SetThumbnail(ItemCategoryType itemType, int imageId)
        {
            _thumbnaiImage.SetItemIcon(itemType, imageId);
        }

        protected void SetDisplayName(string value)
        {
            _nameText.text = value;
        }

        /// <summary>
        /// Toggles the whole icon object, so false hides it.
        /// </summary>
        protected void SetIsNew(bool value)
        {
            _newIconImage.gameObject.SetActive(value);
        }
    }
}
