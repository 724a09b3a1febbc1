/*
 * Bridges Unity's legacy Input axes and "FireN" buttons to UI code. Each frame, Update publishes a
 * button-down and a button-up pulse per button index and feeds the stick direction into four
 * repeating Cursor objects. The subscription helpers route those pulses, together with ordinary UI
 * clicks, to a single callback. Every pad-triggered callback first passes IsButtonClickable, which
 * raycasts at the control's centre, so covered or off-screen controls ignore the pad. Pad input is
 * handled only while IsEnabled, which reads the static option model set by Initialize, so
 * Initialize has to run before Update or any static query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using WelneLio.UI;
using BrateVo.DotRike.Game;
using BrateVo.DotRike.Game.Children;
using BrateVo.DotRike.UI;
using TaskNavigation.Navigatables.Dialogs;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BrateVo.DotRike
{
    /// <summary>
    /// ゲームパッドの入力を監視する
    /// </summary>
    public class GamePadController : MonoBehaviour
    {
        /// <summary>
        /// Indexed by the integer value of ButtonType, so A (0) maps to "Fire1" and Start (10) maps
        /// to "Fire11". The directional values 100–103 are not indexes here and are handled by the
        /// Cursor objects instead.
        /// </summary>
        private static readonly string[] _buttonNames = {
            "Fire1","Fire2","Fire3","Fire4","Fire5","Fire6","Fire7","Fire8","Fire9","Fire10","Fire11","Fire12","Fire13","Fire14","Fire15","Fire16","Fire17","Fire18"
        };

        /// <summary>
        /// Dead zone applied to each axis for the cursors and, squared (0.09), to the stick's
        /// magnitude in TryGetAxis.
        /// </summary>
        private static readonly float _threshold = 0.3f;
        /// <summary>
        /// Static, so IsEnabled and every static helper use whichever option model the most recent
        /// Initialize call supplied.
        /// </summary>
        private static OptionModel _option;

        /// <summary>
        /// ボタン名を返す
        /// </summary>
        /// <param name="btnNo"></param>
        /// <returns></returns>
        private static string GetButtonName(ButtonType btnNo)
        {
            return _buttonNames[(int)btnNo];
        }

        /// <summary>
        /// Values below 100 are button indexes. The InGame, Cancel, Ok, DramaAllSkip and Sort names
        /// are aliases that share those values, so Cancel and InGameDash both mean index 1.
        /// </summary>
        public enum ButtonType
        {
            A = 0,
            B = 1,
            X = 2,
            Y = 3,
            LB = 4,
            RB = 5,
            Back = 11,
            Start = 10,
            LS = 6,
            RS = 7,
            Up = 100,
            Right = 101,
            Down = 102,
            Left = 103,

            InGameItem = ButtonType.X,
            InGameStep = ButtonType.LS,
            InGameMap = ButtonType.Back,
            InGameAttack = ButtonType.A,
            InGameCrystal = ButtonType.RS,
            InGameMenu = ButtonType.Start,
            InGameShoot = ButtonType.LB,
            InGameDash = ButtonType.B,
            InGameSkew = ButtonType.RB,
            InGameTurn = ButtonType.Y,

            Cancel = ButtonType.B,
            Ok = ButtonType.A,
            DramaAllSkip = Start,
            Sort = ButtonType.X,
        }


        public Cursor Up = new Cursor();
        public Cursor Right = new Cursor();
        public Cursor Down = new Cursor();
        public Cursor Left = new Cursor();

        /// <summary>
        /// Filled by Start, and every element is null until then, so subscribing through
        /// ButtonDowns or ButtonUps has to wait until Start has run.
        /// </summary>
        private Subject<Null>[] _buttonDowns = new Subject<Null>[_buttonNames.Length];
        private Subject<Null>[] _buttonUps = new Subject<Null>[_buttonNames.Length];

        /// <summary>
        /// 全てボタンのダウンを返す
        /// </summary>
        public IObservable<Null>[] ButtonDowns
        {
            get
            {
                var ret = _buttonDowns;
                return ret;
            }
        }

        /// <summary>
        /// 全てボタンのアップを返す
        /// </summary>
        public IObservable<Null>[] ButtonUps
        {
            get
            {
                var ret = _buttonUps;
                return ret;
            }
        }

        public static bool IsConnected
        {
            get
            {
                // A pad counts as connected only when Unity lists at least one joystick and the
                // first listed name is non-empty.
                var names = Input.GetJoystickNames();
                return names.Length > 0 && !string.IsNullOrEmpty(names[0]);
            }
        }
        public static bool IsEnabled
        {
            get
            {
                // Requires both the user's option and a detected pad.
                return _option.IsUseGamePad && IsConnected;
            }
        }

        public void Initialize(OptionModel optionModel)
        {
            _option = optionModel;
            // With no pad at start-up, the option is switched off in the shared model, so it stays
            // off until something sets it again.
            if (!IsConnected)
            {
                _option.IsUseGamePad = false;
            }            
        }

        private void Start()
        {
            for (int n = 0; n < _buttonDowns.Length; n++)
            {
                _buttonDowns[n] = new Subject<Null>();
                _buttonUps[n] = new Subject<Null>();
            }
        }

        private void Update()
        {
            // Pad pulses are published only while enabled; otherwise the pad is ignored and only
            // the touch handling below runs.
            if (IsEnabled)
            {
                for (int n = 0; n < _buttonNames.Length; n++)
                {
                    // GetButtonDown and GetButtonUp are true only on the frame the state changes,
                    // so each physical press yields one down pulse and one up pulse.
                    if (Input.GetButtonDown(_buttonNames[n]))
                    {
                        _buttonDowns[n].OnNext(null);
                    }
                    if (Input.GetButtonUp(_buttonNames[n]))
                    {
                        _buttonUps[n].OnNext(null);
                    }
                }

                // Each direction is judged separately, so a diagonal beyond 0.3 on both axes holds
                // two cursors at once.
                var pad = GetAxis();
                Down.Update(pad.y <= -_threshold);
                Up.Update(pad.y >= _threshold);
                Left.Update(pad.x <= -_threshold);
                Right.Update(pad.x >= _threshold);
            }
            else
            {
                // Without an active pad, the end of the first touch clears the event system's
                // selection, so no control stays selected.
                if (Input.touchCount > 0)
                {
                    if (Input.GetTouch(0).phase == TouchPhase.Ended)
                    {
                        EventSystem.current.SetSelectedGameObject(null);
                    }
                }
            }
        }

        /// <summary>
        /// For each axis, the raw value with the larger magnitude wins: Axis2 or Axis6 for
        /// vertical, Axis1 or Axis5 for horizontal. Ties go to Axis2 and Axis1. For example, Axis1
        /// = 0.2 and Axis5 = -0.8 give x = -0.8.
        /// </summary>
        static Vector2 GetAxis()
        {
            Vector2 ret = Vector2.zero;
            // Vertical values are negated so that positive y means up, which is what the Up cursor
            // and the angle mapping in TryGetAxis expect.
            var n = -Input.GetAxisRaw("Axis2");
            var m = -Input.GetAxisRaw("Axis6");
            ret.y = Mathf.Abs(m) > Mathf.Abs(n) ? m : n;
            var x = Input.GetAxisRaw("Axis1");
            var y = Input.GetAxisRaw("Axis5");
            ret.x = Mathf.Abs(y) > Mathf.Abs(x) ? y : x;
            return ret;
        }

        /// <summary>
        /// Maps the stick to one of eight directions for a button that passes IsButtonClickable. It
        /// returns false, leaving dir at UP_LEFT, when the pad is disabled, the button is not
        /// clickable, the stick is inside the dead zone, or RB is held and the direction is
        /// diagonal. For example, stick (0.5, 0.5) is 45°, which shifts to 202.5 and gives
        /// UP_RIGHT.
        /// </summary>
        public static bool TryGetAxis(Button btn, out Dir dir)
        {
            dir = Dir.UP_LEFT;
            if (!IsEnabled)
            {
                return false;
            }
            if (!IsButtonClickable(btn))
            {
                return false;
            }

            var joyVec = GetAxis();
            // Compares squared lengths to avoid a square root: (0.2, 0.2) gives 0.08 and is
            // ignored, while (0.3, 0.1) gives 0.10 and counts.
            if (joyVec.sqrMagnitude > _threshold * _threshold)
            {
                // Shifting by 180 - 22.5 (and wrapping into 0..360) lines each 45° sector up with
                // one branch. Pointing straight right (0°) gives 157.5, which is RIGHT, and straight
                // up (90°) gives 247.5, which is UP.
                var deg = (Mathf.Atan2(joyVec.y, joyVec.x) * Mathf.Rad2Deg + 180f - 22.5f + 360f) % 360f;
                if (deg < 45f)
                    dir = Dir.DOWN_LEFT;
                else if (deg < 90f)
                    dir = Dir.DOWN;
                else if (deg < 135f)
                    dir = Dir.DOWN_RIGHT;
                else if (deg < 180f)
                    dir = Dir.RIGHT;
                else if (deg < 225f)
                    dir = Dir.UP_RIGHT;
                else if (deg < 270f)
                    dir = Dir.UP;
                else if (deg < 315f)
                    dir = Dir.UP_LEFT;
                else if (deg < 360f)
                    dir = Dir.LEFT;
                else
                    dir = Dir.DOWN_LEFT;

                // Holding RB restricts the result to the four straight directions; a diagonal
                // while RB is held returns false rather than snapping to a straight direction.
                if (Input.GetButton(GetButtonName(ButtonType.RB)))
                {
                    if (dir == Dir.DOWN || dir == Dir.RIGHT || dir == Dir.UP || dir == Dir.LEFT)
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Both the UI click and the pad button call onNext. The icon flag defaults to IsEnabled as
        /// read at subscription time, so connecting a pad later adds no icons to bindings that
        /// already exist.
        /// </summary>
        public void ClickButtonDown(ButtonType btnNo, CommonButton btn, CompositeDisposable disposable, Action onNext, bool ignoreLayout = true)
        {
            ClickButtonDown(btnNo, btn, disposable, onNext, IsEnabled, ignoreLayout);
        }

        public void ClickButtonDown(ButtonType btnNo, CommonButton btn, CompositeDisposable disposable, Action onNext, bool isShowButtonIcon, bool ignoreLayout = true)
        {
            // Every subscription goes into the caller's CompositeDisposable, so disposing it
            // removes the UI binding and the pad binding together.
            disposable.Add(btn.Click.Subscribe(_ => onNext()));
            // The control is fetched through a delegate, so clickability is checked against
            // btn.UIButton at the moment of each press.
            disposable.Add(ButtonDownInternal(btnNo, () => btn.UIButton, onNext));
            if (isShowButtonIcon && btn != null)
            {
                ShowIcon(btnNo, btn.gameObject, ignoreLayout);
            }
        }

        public void ClickButtonDown(ButtonType btnNo, Button btn, CompositeDisposable disposable, Action onNext)
        {
            ClickButtonDown(btnNo, btn, disposable, onNext, IsEnabled);
        }

        public void ClickButtonDown(ButtonType btnNo, Button btn, CompositeDisposable disposable, Action onNext, bool isShowButtonIcon)
        {
            disposable.Add(btn.OnClickAsObservable().Subscribe(_ => onNext()));
            disposable.Add(ButtonDownInternal(btnNo, () => btn, onNext));
            if (isShowButtonIcon && btn != null)
            {
                ShowIcon(btnNo, btn.gameObject);
            }
        }

        /// <summary>
        /// onNext receives true for a UI click and false for a pad release, so the caller can tell
        /// the two sources apart. The pad release counts only if the button passes the clickability
        /// check at that moment.
        /// </summary>
        public void ClickButtonUp(ButtonType btnNo, Button btn, CompositeDisposable disposable, Action<bool> onNext)
        {
            disposable.Add(btn.OnClickAsObservable().Subscribe(_ => onNext(true)));
            disposable.Add(ButtonUps[(int)btnNo].Subscribe(_ =>
            {
                if (IsButtonClickable(btn))
                {
                    onNext(false);
                }
            }));
        }

        public void ButtonDown(ButtonType btnNo, CommonButton btn, CompositeDisposable disposable, Action onNext)
        {
            ButtonDown(btnNo, btn, disposable, onNext, IsEnabled);
        }


        public void ButtonDown(ButtonType btnNo, CommonButton btn, CompositeDisposable disposable, Action onNext, bool isShowButtonIcon)
        {
            // Pad-only binding: unlike ClickButtonDown, no UI click handler is registered.
            disposable.Add(ButtonDown(btnNo, btn.UIButton, onNext));

            if (isShowButtonIcon)
            {
                ShowIcon(btnNo, btn.gameObject);
            }
        }

        public IDisposable ButtonDown(ButtonType btnNo, Button btn, Action onNext)
        {
            return ButtonDownInternal(btnNo, () => btn, onNext);
        }

        public IDisposable ButtonDown(ButtonType btnNo, Func<UnityEngine.UI.Selectable> getBtn, Action onNext)
        {
            return ButtonDownInternal(btnNo, getBtn, onNext);
        }

        /// <summary>
        /// Shared core of every down binding. Directional values subscribe to the matching Cursor,
        /// so they repeat while held, and all other values index ButtonDowns. The clickability
        /// check runs on each pulse, not once at subscription.
        /// </summary>
        private IDisposable ButtonDownInternal(ButtonType btnNo, Func<UnityEngine.UI.Selectable> getBtn, Action onNext)
        {
            var act = new Action(() =>
            {
                if (IsButtonClickable(getBtn()))
                {
                    onNext();
                }
            });

            switch (btnNo)
            {
                case ButtonType.Up:
                    return Up.On.Subscribe(_ => act());
                case ButtonType.Right:
                    return Right.On.Subscribe(_ => act());
                case ButtonType.Down:
                    return Down.On.Subscribe(_ => act());
                case ButtonType.Left:
                    return Left.On.Subscribe(_ => act());
                default:
                    // For example, Sort (2) subscribes to the "Fire3" pulses.
                    return ButtonDowns[(int)btnNo].Subscribe(_ => act());
            }
        }

        public IDisposable ButtonUp(ButtonType btnNo, CommonButton btn, Action onNext)
        {
            return ButtonUp(btnNo, btn.UIButton, onNext);
        }

        public IDisposable ButtonUp(ButtonType btnNo, Button btn, Action onNext)
        {

            // Pad-only release binding, filtered by the same clickability check as presses.
            return ButtonUps[(int)btnNo].Subscribe(_ =>
            {
                if (IsButtonClickable(btn))
                {
                    onNext();
                }
            });
        }

        /// <summary>
        /// Reports the pressed state from two sources: the control's own press stream and the pad
        /// button. The pad press is filtered by clickability but the pad release is not, so a
        /// release always reports false even if the button was covered in the meantime.
        /// </summary>
        public void PressButtonPress(
            ButtonType btnNo, Button btn, CompositeDisposable disposable, Action<bool> onPress)
        {
            disposable.Add(WelneLio.UI.Controls.ButtonExtensions.OnPressAsObservable(btn).Subscribe(val => onPress(val)));
            disposable.Add(ButtonDownInternal(btnNo, () => btn, () => onPress(true)));
            disposable.Add(ButtonUps[(int)btnNo].Subscribe(_ => onPress(false)));
        }

        public void ButtonPress(ButtonType btnNo, CompositeDisposable disposable,  Action<bool> onPress)
        {
            // A null target makes IsButtonClickable return true, so this binding reacts to the pad
            // whatever is on screen.
            disposable.Add(ButtonDownInternal(btnNo, () => null, () => onPress(true)));
            disposable.Add(ButtonUps[(int)btnNo].Subscribe(_ => onPress(false)));
        }

        /// <summary>
        /// Polling variant for a held button. Each time it returns true it also selects btn, which
        /// moves UI focus to that button.
        /// </summary>
        public static bool ButtonPressed(ButtonType btnNo, Button btn)
        {
            if (!IsEnabled)
            {
                return false;
            }

            var n = Input.GetButton(GetButtonName(btnNo));
            var b = IsButtonClickable(btn);
            var ret = n && b;
            if (ret && btn != null)
            {
                btn.Select();
            }
            return ret;
        }

        /// <summary>
        /// Polls whether the button is held, with no clickability check.
        /// </summary>
        public static bool ButtonPressed(ButtonType btnNo)
        {
            if (!IsEnabled)
            {
                return false;
            }

            var ret = Input.GetButton(GetButtonName(btnNo));
            return ret;
        }

        public void ToggleChangedButtonDown(ButtonType btnNo, CommonToggle toggle, CompositeDisposable disposable, Action<bool> onNext)
        {
            ToggleChangedButtonDown(btnNo, toggle, disposable, onNext, IsEnabled);
        }

        public void ToggleChangedButtonDown(ButtonType btnNo, CommonToggle toggle, CompositeDisposable disposable, Action<bool> onNext, bool isShowButtonIcon)
        {
            disposable.Add(toggle.IsOnChanged.Subscribe(onNext));
            // The pad only ever switches the toggle on; pressing again while it is on leaves it
            // on.
            disposable.Add(ButtonDownInternal(btnNo, () => toggle.UIToggle, () => toggle.IsOn = true));
            if (isShowButtonIcon && toggle != null)
            {
                ShowIcon(btnNo, toggle.gameObject);
            }
        }

        /// <summary>
        /// アイコン表示
        /// </summary>
        /// <param name="btnNo"></param>
        /// <param name="parent"></param>
        /// <param name="ignoreLayout"></param>
        public static void ShowIcon(ButtonType btnNo, GameObject parent, bool ignoreLayout = true)
        {
            // The search includes inactive children, so a guide hidden earlier by ShowIcon(parent,
            // false) is found and shown again instead of being created twice.
            var view = GetGamePadGuideView(parent);
            if (view == null)
            {
                var o = InGame.UnityUtils.CreateUIView("Prefabs/UI/GamePadGuide", parent);
                var v = o.GetComponent<GamePadGuideView>();
                // btnNo and ignoreLayout are applied only when the guide is first created;
                // reactivating an existing guide keeps its earlier image.
                v.SetButtonImage(btnNo, ignoreLayout);
                v.GetComponent<RectTransform>().anchoredPosition = new Vector2(-2f, 6f);
            }
            else
            {
                view.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Shows or hides an existing guide, and does nothing when none has been created yet.
        /// </summary>
        public static void ShowIcon(GameObject parent, bool isShow)
        {
            var view = GetGamePadGuideView(parent);
            if (view != null)
            {
                view.gameObject.SetActive(isShow);
            }
        }
        private static GamePadGuideView GetGamePadGuideView(GameObject parent)
        {
            return parent.GetComponentInChildren<GamePadGuideView>(true);
        }

        /// <summary>
        /// ボタンがクリックできる状態かどうか
        /// </summary>
        /// <param name="btn"></param>
        /// <returns></returns>
        private static bool IsButtonClickable(UnityEngine.UI.Selectable btn)
        {
            // A missing target counts as clickable, which lets pad-only bindings pass a null
            // selector.
            if (btn == null)
            {
                return true;
            }

            var rect = btn.gameObject.GetComponent<RectTransform>();
            var pos = new Vector3[4];
            rect.GetWorldCorners(pos);
            // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so h is
            // negative and subtracting half of it moves upward. For example, bottom 0 and top 100
            // give h = -100 and a centre y of 50.
            var w = (pos[2].x - pos[0].x);
            var h = (pos[0].y - pos[2].y);
            var pos2 = new Vector2(pos[0].x + w * 0.5f, pos[0].y - h * 0.5f);

            // The centre is projected to screen space with Camera.main, then every raycaster in
            // the current event system is tested at that point.
            var screenPoint = RectTransformUtility.WorldToScreenPoint(Camera.main, pos2);
            var ped = new PointerEventData(EventSystem.current);
            ped.position = screenPoint;
            var res = new List<RaycastResult>();
            EventSystem.current.RaycastAll(ped, res);
            // If nothing is hit at the centre point, the control is not clickable.
            if (res.Count == 0)
            {
                return false;
            }

            // Only the topmost hit is considered. The control counts as clickable when that hit is
            // the control itself or one of its descendants, and not when something else covers its
            // centre.
            var hitGo = res[0].gameObject;
            if (hitGo == btn.gameObject)
            {
                return true;
            }
            return btn.GetComponentsInChildren<Transform>().Any(x => x.gameObject == hitGo);
        }
    }
}
