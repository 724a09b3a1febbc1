/*
 * Shows one reward entry: the item's name and icon, its draw probability, and a check toggle
 * marking whether it was already acquired. Each value has its own setter, and OnStart, run from
 * StartInternal after the base start, wires those setters to data-context replacement and to
 * per-property change events. It then applies the current model once, so a model assigned before
 * start is still drawn.
 */
using System;
using WelneLio;
using WelneLio.UI.Controls;
using BrateVo.DotRike.UI;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike.Pages
{
    [DataContextType(typeof(RewardItemContentModel))]
    public class RewardItemContent : CommonView, IDataContextType
    {
        [SerializeField]
        GameObject _contentGroup;
        [SerializeField]
        Image _thumbnailImage;
        [SerializeField]
        Text _nameText;
        [SerializeField]
        Text _probabilityText;
        [SerializeField]
        Toggle _checkIconToggle;

        Type IDataContextType.DataContextType => typeof(RewardItemContentModel);

        public RewardItemContentModel ViewModel => (RewardItemContentModel)DataContext;

        /// <summary>
        /// Name and icon both come from the one master record, so they stay in step when ItemMaster
        /// changes.
        /// </summary>
        void SetItemMaster(ItemMaster value)
        {
            _nameText.text = value.Name;
            _thumbnailImage.SetItemIcon(value);
        }

        /// <summary>
        /// Three states: null hides the check toggle and paints the content white; false shows the
        /// toggle unchecked with white content; true shows it checked and greys every Graphic under
        /// the content group, inactive children included.
        /// </summary>
        void SetIsAcquired(bool? value)
        {
            _checkIconToggle.gameObject.SetActive(value != null);
            if(value != null && value.Value)
            {
                foreach(var graph in _contentGroup.GetComponentsInChildren<Graphic>(true))
                {
                    // Zero duration applies the grey at once.
                    graph.CrossFadeColor(Color.gray, 0, true, true);
                }
            }
            else
            {
                foreach(var graph in _contentGroup.GetComponentsInChildren<Graphic>(true))
                {
                    graph.CrossFadeColor(Color.white, 0, true, true);
                }
            }
            _checkIconToggle.isOn = value == true;
        }

        /// <summary>
        /// Probability is stored in ten-thousandths: 2500 becomes 0.25 before going to
        /// ToPercentage, and the 10000.0 literal keeps the division in floating point so 2500 does
        /// not truncate to 0.
        /// </summary>
        void SetProbability(int value)
        {
            _probabilityText.text = (value / 10000.0).ToPercentage(1);
        }

        void OnStart()
        {
            // A new data context redraws all three parts; a null context is ignored and the last
            // shown values stay.
            DataContextChanged.Subscribe(dc =>
            {
                if(ViewModel is null) return;
                SetItemMaster(ViewModel?.ItemMaster);
                SetIsAcquired(ViewModel?.IsAcquired);
                SetProbability(ViewModel is null ? 0 : ViewModel.Probability);
            });
            // A property-change notice redraws only the part whose name matches; any other
            // property name is ignored.
            SourcePropertyChangedEvent.Subscribe(value =>
            {
                switch(value.EventArgs.PropertyName)
                {
                    case nameof(ViewModel.ItemMaster):
                        SetItemMaster(ViewModel?.ItemMaster);
                        break;
                    case nameof(ViewModel.IsAcquired):
                        SetIsAcquired(ViewModel?.IsAcquired);
                        break;
                    case nameof(ViewModel.Probability):
                        SetProbability(ViewModel is null ? 0 : ViewModel.Probability);
                        break;
                    default:
                        break;
                }
            });
            if(ViewModel != null)
            {
                SetItemMaster(ViewModel?.ItemMaster);
                SetIsAcquired(ViewModel?.IsAcquired);
                SetProbability(ViewModel is null ? 0 : ViewModel.Probability);
            }
        }

        protected override void StartInternal()
        {
            base.StartInternal();
            OnStart();
        }
    }
}
