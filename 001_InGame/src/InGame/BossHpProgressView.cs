/*
 * Shows a boss HP bar as a UI slider that follows its character on screen and removes itself once
 * HP reaches zero or the character has no position. CreateAsync instantiates the prefab under the
 * Page object and binds a BossHpProgressViewModel, which mirrors a ReactiveProperty<HpData> into
 * its HpData property. The view redraws through SetHpData on a data context change, on the HpData
 * change notification and once at start, while Update moves the bar and hides it during attacks.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using GeneratedCommon;
using GeneratedCommon.Tasks;
using BrateVo.DotRike;
using WelneLio;
using WelneLio.UI;
using WelneLio.UI.Controls;
using TaskNavigation;
using UniRx;

namespace InGame
{
    [DataContextType(typeof(BossHpProgressViewModel))]
    public class BossHpProgressView : CommonView, IDataContextType
    {
        [SerializeField]
        CanvasGroup _fadeGroup;

        [SerializeField]
        Slider _hpSlider;

        [SerializeField]
        Image _fillImage;

        Type IDataContextType.DataContextType => typeof(BossHpProgressViewModel);
        public BossHpProgressViewModel ViewModel => (BossHpProgressViewModel)DataContext;

        void SetHpData(HpData value)
        {
            // The 1f factor makes the division floating point even when Hp and MaxHp are integers;
            // e.g. Hp 30 of MaxHp 100 gives a rate of 0.3.
            float rate = (1f * value.Hp) / value.MaxHp;
            _hpSlider.value = rate;
            Color color;
            // The threshold is inclusive, so 30 of 100 already turns red while 31 of 100 keeps the
            // other color.
            if (rate <= 0.3f) {
                color = Color.red;
            } else {
                color = new Color(0.5f, 1f, 0);
            }
            // Zero duration applies the tint at once, and useAlpha false leaves the fill's alpha
            // untouched.
            _fillImage.CrossFadeColor(color, 0f, false, false);

            // At zero HP the bar stays visible until the delay task succeeds, then the whole
            // GameObject is destroyed.
            if (value.Hp == 0) {
                TaskHelper.Delay(1f, this).OnSuccess((Action)delegate {
                    Destroy(gameObject);
                });
            }
        }

        void OnStart()
        {
            // Both subscriptions end in SetHpData, covering a newly assigned view model and a
            // later HpData change on the current one.
            DataContextChanged
                .Subscribe(
                    dc => {
                        if (ViewModel == null) {
                            return;
                        }
                        SetHpData(ViewModel != null ? ViewModel.HpData : default(HpData));
                    })
                ;
            SourcePropertyChangedEvent
                .Subscribe(
                    value => {
                        // Matches the name carried by HpDataProperty in the view model, so
                        // renaming that property means changing this string too.
                        if (value.EventArgs.PropertyName == "HpData") {
                            SetHpData(ViewModel != null ? ViewModel.HpData : default(HpData));
                        }
                    })
                ;

            // Draws the current data once at start, in case the context was assigned before these
            // subscriptions existed.
            if (ViewModel != null) {
                SetHpData(ViewModel != null ? ViewModel.HpData : default(HpData));
            }
        }

        /// <summary>
        /// The returned task completes with the view model only after SetDataContextAsync succeeds,
        /// so callers get a bar that is already bound.
        /// </summary>
        public static Task<BossHpProgressViewModel> CreateAsync(SSCharacter parent, ReactiveProperty<HpData> hpData)
        {
            var page = GameObject.Find("Page");
            var childGo = UnityUtils.CreateUIView("Prefabs/BossHpProgress", page);
            // As first sibling under Page, the bar is drawn before, and so beneath, the page's
            // other UI children.
            childGo.transform.SetAsFirstSibling();
            var comp = childGo.GetComponent<BossHpProgressView>();
            var vm = new BossHpProgressViewModel(parent, hpData);
            return comp.SetDataContextAsync(vm)
                .OnSuccess(() =>
                {
                    return vm;
                })
                ;
        }

        protected override void StartInternal()
        {
            base.StartInternal();
            OnStart();
        }

        void Update()
        {
            if (ViewModel == null) {
                return;
            }
            // A null position means the character is gone, so the bar destroys itself and skips
            // the rest of the frame.
            var pos = ViewModel.Parent.PositionIfPresent;
            if (pos == null) {
                Destroy(gameObject);
                return;
            }
            transform.position = pos.Value;
            // Every frame, alpha goes to 0 while the parent attacks and back to 1 otherwise, with
            // zero duration so the switch is immediate.
            _fadeGroup.FadeAsync(ViewModel.Parent.IsAttacking ? 0 : 1, 0f, null).FireAndForget();
        }
    }
    public class BossHpProgressViewModel : WelneLio.ComponentModel.DisposeOnDetachingBindableBase
    {
        public SSCharacter Parent { get; private set; }
        ReactiveProperty<HpData> _hpdata;

        public BossHpProgressViewModel(SSCharacter parent, ReactiveProperty<HpData> hpdata)
        {
            Parent = parent;
            _hpdata = hpdata;
            // Copying the current value here gives the view the right HP before attaching starts
            // the subscription.
            HpData = hpdata.Value;
        }

        protected override void OnFirstAttaching()
        {
            base.OnFirstAttaching();

            // The subscription is kept in Disposables so it is released together with the base
            // class's other disposables.
            Disposables.Add(_hpdata.AsObservable().Subscribe(item => HpData = item));
        }

        static readonly global::System.ComponentModel.PropertyChangedEventArgs HpDataProperty = new global::System.ComponentModel.PropertyChangedEventArgs(nameof(HpData));

        private NotifyRecord _value = default(NotifyRecord);

        private struct NotifyRecord
        {
            public HpData HpData;
        }

        public HpData HpData
        {
            get { return _value.HpData; }
            set
            {
                // SetProperty gets the cached event args, whose HpData name is what the view
                // listens for.
                this.SetProperty(ref _value.HpData, value, HpDataProperty);
            }
        }
    }
}
