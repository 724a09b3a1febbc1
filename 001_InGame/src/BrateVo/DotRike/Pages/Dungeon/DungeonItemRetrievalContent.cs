/*
 * Shows one salvaged item as a row with a thumbnail and a coloured name. The model builds both
 * values from an Item once, in its constructor. The view copies them into a child ContentControl
 * and a Text when it starts, and again on every later data context change. The one-argument
 * constructor decides the thumbnail's worn flag from the item's category, while the two-argument
 * one lets the caller pass it.
 */
using System;
using GeneratedCommon.Data;
using WelneLio;
using WelneLio.UI.Controls;
using BrateVo.DotRike.UI;
using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike.Pages.Dungeon
{
    [DataContextType(typeof(DungeonItemRetrievalContentModel))]
    internal class DungeonItemRetrievalContent : CommonView
    {
        [SerializeField]
        private ContentControl _thumbnailControl;
        [SerializeField]
        private Text _nameText;

        public DungeonItemRetrievalContentModel ViewModel
        {
            get { return (DungeonItemRetrievalContentModel) DataContext; }
        }

        /// <summary>
        /// Hands the thumbnail model to the child ContentControl as its data context, so that
        /// control draws the icon from it.
        /// </summary>
        private void SetThumbnail(Common.Thumbnail.ItemThumbnailContentModel value)
        {
            _thumbnailControl.DataContext = value;
        }

        private void SetDisplayName(string value)
        {
            _nameText.text = value;
        }

        private void OnStart()
        {
            // Subscribing first lets later context swaps refresh the row, and the push below
            // covers a context already assigned when Start runs.
            DataContextChanged.Subscribe(dc =>
                {
                    // A null context returns early, so the previous thumbnail and name stay on
                    // screen.
                    if (ViewModel == null) return;

                    SetThumbnail(ViewModel == null ? null : ViewModel.Thumbnail);
                    SetDisplayName(ViewModel == null ? null : ViewModel.DisplayName);
                });
            if (ViewModel != null)
            {
                SetThumbnail(ViewModel == null ? null : ViewModel.Thumbnail);
                SetDisplayName(ViewModel == null ? null : ViewModel.DisplayName);
            }
        }

        protected override void StartInternal()
        {
            // The base start runs before the bindings are wired.
            base.StartInternal();
            OnStart();
        }
    }


    public class DungeonItemRetrievalContentModel
    {
        public Common.Thumbnail.ItemThumbnailContentModel Thumbnail { get; private set; }
        public string DisplayName { get; private set; }

        public DungeonItemRetrievalContentModel(Item item)
        {
            // Passes true as the thumbnail flag only for Body or Head items; a weapon, for
            // example, gets false.
            Thumbnail = new Common.Thumbnail.ItemThumbnailContentModel(item, item.ItemMaster.Type == ItemCategoryType.Body || item.ItemMaster.Type == ItemCategoryType.Head);
            DisplayName = item.GetDisplayNameWithColor();
        }

        /// <summary>
        /// A row whose worn mark the caller decides, as the salvaged items after a run show it.
        /// </summary>
        public DungeonItemRetrievalContentModel(Item item, bool isEquipped)
        {
            Thumbnail = new Common.Thumbnail.ItemThumbnailContentModel(item, isEquipped);
            DisplayName = item.GetDisplayNameWithColor();
        }
    }
}
