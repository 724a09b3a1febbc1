/*
 * Shows one row of the selling list: an item's name and its selling price followed by "G". On
 * start it binds to a HomeItemSellingContentModel in three ways: when the data context changes,
 * when the source raises Name or Price, and once immediately if a model is already set.
 */
using WelneLio;
using WelneLio.UI.Controls;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike.Pages.Home
{
    [DataContextType(typeof(HomeItemSellingContentModel))]
    public partial class HomeItemSellingContent : CommonView, IDataContextType
    {
        [SerializeField]
        Text _nameText;
        [SerializeField]
        Text _priceText;

        System.Type IDataContextType.DataContextType
        {
            get { return typeof(HomeItemSellingContentModel); }
        }

        public HomeItemSellingContentModel ViewModel
        {
            get { return (HomeItemSellingContentModel)DataContext; }
        }
        
        void SetName(string value)
        {
            _nameText.text = value;
        }

        void SetPrice(int value)
        {
            // For example, a Price of 1500 shows as the ToSeparateString form of 1500 followed by
            // G.
            _priceText.text = $"{value.ToSeparateString()}G";
        }

        private void OnStart()
        {
            DataContextChanged.Subscribe(dc =>
                    {
                        // A cleared context returns early, so the previous text stays on screen.
                        if (ViewModel == null)
                        {
                            return;
                        }

                        SetName(ViewModel?.Name);
                // With no model the price falls back to 0.
                SetPrice(ViewModel?.Price ?? default(int));
            });

            SourcePropertyChangedEvent.Subscribe(value =>
                    {
                        switch (value.EventArgs.PropertyName)
                        {
                            case "Name":
                                SetName(ViewModel?.Name);
                        break;
                    case "Price":
                                SetPrice(ViewModel?.Price ?? default(int));
                        break;
                }
            });

            // This initial push covers a context that was assigned before the subscriptions
            // existed.
            if (ViewModel != null)
            {
                SetName(ViewModel?.Name);
                SetPrice(ViewModel?.Price ?? default(int));
            }
        }

        protected override void StartInternal()
        {
            base.StartInternal();

            OnStart();
        }

    }
}
