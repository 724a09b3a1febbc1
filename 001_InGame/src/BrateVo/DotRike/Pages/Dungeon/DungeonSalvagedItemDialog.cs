/*
 * A dialog that lists the salvaged items and closes with no result. Binding puts the model's rows
 * into the list view and shows the cursed notice when the model's flag is set; this runs at start
 * and again on each data-context change. Start also plays the open sound, labels the single button
 * OK, and binds it and the B pad button to Close.
 */
using System;
using WelneLio;
using WelneLio.UI.Controls;
using BrateVo.DotRike.ResourceModel;
using BrateVo.DotRike.UI;
using TaskNavigation.Navigatables.Dialogs;
using UnityEngine;

namespace BrateVo.DotRike.Pages.Dungeon
{
    /// <summary>
    /// Lists the items brought home from the run. Closed with B or OK.
    /// </summary>
    [DataContextType(typeof(DungeonSalvagedItemDialogModel))]
    public class DungeonSalvagedItemDialog : DialogBase, IDataContextType, IAudioConsumer
    {
        [SerializeField] private ListView _itemListView = default!;
        [SerializeField] private GameObject _cursedNotice = default!;
        [SerializeField] private CommonButton _closeButton = default!;

        Type IDataContextType.DataContextType => typeof(DungeonSalvagedItemDialogModel);

        public DungeonSalvagedItemDialogModel ViewModel => (DungeonSalvagedItemDialogModel)DataContext;

        private void SetBindingThis(DungeonSalvagedItemDialogModel value)
        {
            _itemListView.DataContext = value.ContentModels;
            // The notice follows the flag on every rebind, so it hides again when a later model
            // has no cursed equipped item.
            _cursedNotice.SetActive(value.IsEquippedItemCursed);
        }

        private void OnStart()
        {
            DataContextChanged.Subscribe(dc =>
            {
                if (ViewModel == null)
                {
                    return;
                }

                SetBindingThis(ViewModel);
            });

            if (ViewModel != null)
            {
                SetBindingThis(ViewModel);
            }
        }

        protected override void StartInternal()
        {
            base.StartInternal();
            OnStart();

            this.Play(SoundEffects.SystemOpenDialog);

            _closeButton.Label = TermDefinition.Common.Ok;

            var gamePad = this.GetDataBagValue<GamePadController>();
            // Close takes no value here, so the caller learns only that the dialog closed.
            gamePad.ClickButtonDown(GamePadController.ButtonType.B, _closeButton, Disposables, () => Close());
        }
    }
}
