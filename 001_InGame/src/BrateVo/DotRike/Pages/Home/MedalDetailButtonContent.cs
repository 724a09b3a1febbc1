/*
 * Shows one medal-detail button whose look depends on whether its entry has been watched. Watched
 * shows a marker image and makes the button non-interactable; unwatched shows an animated icon and
 * keeps it interactable. Clicks are forwarded by pushing this view into _Click. IsWatched is bound
 * from data-context changes, from its property-change event and once at start.
 */
using WelneLio;
using WelneLio.UI.Controls;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using BrateVo.DotRike.UI;

namespace BrateVo.DotRike.Pages.Home
{
    [DataContextType(typeof(MedalDetailButtonContentModel))]
    public partial class MedalDetailButtonContent : CommonView, IDataContextType
    {
        [SerializeField]
        CommonButton _contentButton;
        [SerializeField]
        Animator _iconAimator;
        [SerializeField]
        Text _buttonLabelText;
        [SerializeField]
        Image _watchedImage;

        System.Type IDataContextType.DataContextType
        {
            get { return typeof(MedalDetailButtonContentModel); }
        }

        public MedalDetailButtonContentModel ViewModel
        {
            get { return (MedalDetailButtonContentModel)DataContext; }
        }

        /// <summary>
        /// The image and the icon are always shown opposite to each other, and the button is
        /// interactable only while unwatched.
        /// </summary>
        void SetIsWatched(bool value)
        {
            _watchedImage.gameObject.SetActive(value);
            _iconAimator.gameObject.SetActive(!value);
            _contentButton.Interactable = !value;
            if (!value)
            {
                // A fresh random "offset" between 0 and 1 is set on the animator each time the
                // state turns unwatched.
                _iconAimator.SetFloat("offset", UnityEngine.Random.Range(0f, 1f));
            }
        }

        private void OnStart()
        {
            DataContextChanged.Subscribe(dc =>
                    {
                        if (ViewModel == null)
                        {
                            return;
                        }

                        // The null check here is redundant after the early return but keeps the
                        // same call shape as the other bindings.
                        SetIsWatched(ViewModel != null && ViewModel.IsWatched);
                    });

            SourcePropertyChangedEvent.Subscribe(value =>
            {
                switch (value.EventArgs.PropertyName)
                {
                    case "IsWatched":
                                SetIsWatched(ViewModel != null && ViewModel.IsWatched);
                        break;
                }
            });

            if (ViewModel != null)
            {
                SetIsWatched(ViewModel != null && ViewModel.IsWatched);
            }
        }

        protected override void StartInternal()
        {
            base.StartInternal();

            OnStart();
            _buttonLabelText.text = TermDefinition.MedalDetailButtonContent.Watch;

            // Each button click emits this view instance on _Click, so a subscriber receives the
            // view that was clicked; the subscription is kept in Disposables.
            Disposables.Add(_contentButton.Click.Subscribe(_ =>
            {
                _Click.OnNext(this);
            }));
        }

    }
}
