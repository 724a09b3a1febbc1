/*
 * Shows one dungeon as a list button labelled with its name, with a type image, a new marker and
 * cleared-achievement toggles. On start, OnStart binds the current DungeonSelectionContentModel
 * and re-binds on each data-context change. Only IsNew and DungeonType are refreshed when a
 * property change arrives. SetBindingThis sets the label and draws the toggles only when the model
 * carries achievement data, which the model omits for ranking lists. In that case the toggles keep
 * their prefab state.
 */
using System;
using System.Linq;
using BrateVo.DotRike.Game.Children;
using BrateVo.DotRike.UI;
using WelneLio;
using BrateVo.DotRike.ResourceModel;
using WelneLio.UI.Controls;
namespace BrateVo.DotRike.Pages.Home
{
    using UnityEngine.UI;
    using UnityEngine;

    [DataContextType(typeof(DungeonSelectionContentModel))]
    public partial class DungeonSelectionContent : BrateVo.DotRike.UI.CommonButton, WelneLio.IDataContextType
    {
        #pragma warning disable 0108, 0693, 0162
        System.Type WelneLio.IDataContextType.DataContextType
        {
            get
            {
                return typeof(BrateVo.DotRike.Pages.Home.DungeonSelectionContentModel);
            }
        }

        public BrateVo.DotRike.Pages.Home.DungeonSelectionContentModel ViewModel
        {
            get
            {
                return (BrateVo.DotRike.Pages.Home.DungeonSelectionContentModel)this.DataContext;
            }
        }

        private void SetBindingThis(BrateVo.DotRike.Pages.Home.DungeonSelectionContentModel value)
        {
            // The button's own label carries the dungeon name; no separate text control is used.
            this.Label = value.DungeonName;
            // Achievement is null for models built for a ranking list, so the cleared icons are
            // skipped there.
            if (value.Achievement != null)
            {
                this.SetClearedIcon(value.Achievement, value.Sealed);
            }
        }
        [SerializeField]
        private UnityEngine.UI.Image _dungeonTypeImage;
        [SerializeField]
        private UnityEngine.UI.Image _newIconImage;
        /// <summary>
        /// Same layout rule as the detail dialog: SetClearedIcon needs at least as many toggles as
        /// the dictionary has entries.
        /// </summary>
        [SerializeField]
        private UnityEngine.UI.Toggle[] _clearedIconToggles;
        /// <summary>
        /// Index 0 is gold and index 1 is rainbow; at least two sprites are needed.
        /// </summary>
        [SerializeField]
        private UnityEngine.Sprite[] _clearTypeSprites;

        private void SetIsNew(bool value)
        {
            // The new marker's whole GameObject is shown or hidden.
            _newIconImage.gameObject.SetActive(value);

        }

        private void SetDungeonType(BrateVo.DotRike.DungeonType value)
        {
            _dungeonTypeImage.SetDungeonTypeImage(value);

        }

        private void OnStart()
        {
            this.DataContextChanged.Subscribe((object dc) =>
            {
                if (this.ViewModel == null)
                {
                    return;
                }

                // The label, icons, new marker and type image are all refreshed from the new
                // model.
                this.SetBindingThis(this.ViewModel);
                this.SetIsNew(this.ViewModel == null ? default(bool) : this.ViewModel.IsNew);
                this.SetDungeonType(this.ViewModel == null ? default(BrateVo.DotRike.DungeonType) : this.ViewModel.DungeonType);
            });

            this.SourcePropertyChangedEvent.Subscribe(value =>
            {
                switch (value.EventArgs.PropertyName)
                {
                    // Changes to these names are received but need no refresh here; only IsNew and
                    // DungeonType below update the view.
                    case nameof(DungeonSelectionContentModel.Master):
                    case nameof(DungeonSelectionContentModel.DungeonMasterId):
                    case nameof(DungeonSelectionContentModel.DungeonName):
                    case nameof(DungeonSelectionContentModel.Achievement):
                        break;
                    case nameof(DungeonSelectionContentModel.IsNew):
                        this.SetIsNew(this.ViewModel == null ? default(bool) : this.ViewModel.IsNew);
                        break;
                    case nameof(DungeonSelectionContentModel.DungeonType):
                        this.SetDungeonType(this.ViewModel == null ? default(BrateVo.DotRike.DungeonType) : this.ViewModel.DungeonType);
                        break;
                }
            });

            // Binds a model already present when OnStart runs.
            if (this.ViewModel != null)
            {
                this.SetBindingThis(this.ViewModel);
                this.SetIsNew(this.ViewModel == null ? default(bool) : this.ViewModel.IsNew);
                this.SetDungeonType(this.ViewModel == null ? default(BrateVo.DotRike.DungeonType) : this.ViewModel.DungeonType);
            }
        }
        private Sprite GoldIconSprite
        {
            get { return _clearTypeSprites[0]; }
        }

        private Sprite RainbowIconSprite
        {
            get { return _clearTypeSprites[1]; }
        }

        protected override void StartInternal()
        {
            base.StartInternal();
            this.OnStart();

        }
        /// <summary>
        /// Works the same way as the detail dialog's icon drawing. Every toggle gets the chosen
        /// sprite, and the first value.Count toggles take their on state from the dictionary in
        /// enumeration order and are made visible.
        /// </summary>
        private void SetClearedIcon(System.Collections.Generic.Dictionary<DungeonAchievementType, bool> value, SealType? sealType)
        {
            // Example: three achievements all true with seal None gives rainbow, while any false
            // entry or a null seal gives gold. An empty dictionary with None also gives rainbow,
            // since All is true on no entries.
            UnityEngine.Sprite sprite = value.All(x => x.Value) && sealType == SealType.None ? this.RainbowIconSprite : this.GoldIconSprite;
            foreach (UnityEngine.UI.Toggle toggle in this._clearedIconToggles)
            {
                toggle.graphic.GetComponent<UnityEngine.UI.Image>().sprite = sprite;
            }
            for (int i = 0; i < value.Count; i++)
            {
                this._clearedIconToggles[i].isOn = value.ElementAt(i).Value;
                this._clearedIconToggles[i].gameObject.SetActive(true);
            }
        }
        #pragma warning restore 0108, 0693, 0162
    }
}
