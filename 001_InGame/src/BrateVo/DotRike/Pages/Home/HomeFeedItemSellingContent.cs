/*
 * Shows one item name in a list row bound to HomeFeedItemSellingContentModel by copying the view
 * model's Name into a text field. OnStart subscribes to data-context and property changes and then
 * applies any view model already set. StartInternal calls OnStart after the base start.
 */
using WelneLio;
using WelneLio.UI.Controls;
using BrateVo.DotRike.ResourceModel;
using BrateVo.DotRike.UI;
using System;
using TaskNavigation.Navigatables.Dialogs;
using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike.Pages.Home
{
    [DataContextType(typeof(HomeFeedItemSellingContentModel))]
    public class HomeFeedItemSellingContent : CommonView, IDataContextType
    {
        [SerializeField]
        private Text _nameText;

        Type IDataContextType.DataContextType => typeof(HomeFeedItemSellingContentModel);

        public HomeFeedItemSellingContentModel ViewModel => (HomeFeedItemSellingContentModel)DataContext;
        
        private void SetName(string value)
        {
            _nameText.text = value;
        }

        private void OnStart()
        {
            // A null context is ignored, so the row keeps its previous name.
            DataContextChanged.Subscribe(dc =>
            {
                if (ViewModel is null)
                {
                    return;
                }

                SetName(ViewModel?.Name);
            });

            SourcePropertyChangedEvent.Subscribe(value =>
            {
                switch (value.EventArgs.PropertyName)
                {
                    case nameof(HomeFeedItemSellingContentModel.Name):
                        SetName(ViewModel?.Name);
                        break;
                    default:
                        break;
                }
            });

            // Covers a view model assigned before Start.
            if (ViewModel is not null)
            {
                SetName(ViewModel?.Name);
            }
        }

        protected override void StartInternal()
        {
            base.StartInternal();

            OnStart();
        }
    }
}
