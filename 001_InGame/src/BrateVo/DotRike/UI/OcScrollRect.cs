/*
 * A ScrollRect subclass that changes inertia and edge behaviour. Awake raises scrollSensitivity to
 * 80. Each LateUpdate, when movement is restricted and inertia is on, it recomputes decay from the
 * velocity held before the base update and restores it on the frame a drag ends. It also pins the
 * normalized position into 0..1 once an axis stops, then syncs each axis's enabled flag with its
 * scrollbar's visibility. BeginDrag emits on every drag start, after the base handling.
 */
using System;
using System.Reactive.Subjects;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BrateVo.DotRike.UI
{
    public class OcScrollRect : ScrollRect
    {
        Subject<Null> _beginDrag = new Subject<Null>();
        
        protected override void Awake()
        {
            base.Awake();

            scrollSensitivity = 80;
            
        }
        /// <summary>
        /// スクロールの挙動を制御している
        /// </summary>
        protected override void LateUpdate()
        {
            // Read before base.LateUpdate, which may change or zero the velocity this frame.
            var prevVelocity = this.velocity;

            //ScrollRectのUpdateをCall
            base.LateUpdate();

            //自然な挙動を再現するための独自実装
            if (this.movementType == MovementType.Unrestricted || inertia == false)
            {
                //標準挙動なら何もしない
                return;
            }

            //deltaTimeの値を取得,スクロールの移動速度を制御している
            var deltaTime = Time.unscaledDeltaTime;

            // Decay per frame is decelerationRate raised to the unscaled delta time. With 0.135 at
            // 60 fps the factor is about 0.967, so a speed of 1000 becomes about 967. Unscaled
            // time keeps the decay running while Time.timeScale is 0.
            var momentum = prevVelocity;
            // 前のスクロール速度からの差分を取得して，新しくスクロール速度を作成
            // 別に空白部分に無理やり食いこんでスクロールしているわけじゃないので，
            // それらしい挙動のものに差し替える

            if (vertical)
            {
                //前の速度に減衰率をかけて、スクロールするスピードを遅くしている
                momentum[1] = prevVelocity[1] * Mathf.Pow(decelerationRate, deltaTime);
            }

            if (horizontal)
            {
                //前の速度に減衰率をかけて、スクロールするスピードを遅くしている
                momentum[0] = prevVelocity[0] * Mathf.Pow(decelerationRate, deltaTime);
            }

            //ドラッグ中はUpdateで速度が0になっているが，
            //ドラッグ離した直後のframeでは速度がまだ残っているので，判定をごまかしている．
            if (vertical && velocity[1] == 0 && Math.Abs(momentum[1]) > 1)
            {
                // Where base left the axis at 0 but the decayed speed is above 1, the whole
                // decayed vector replaces velocity, so inertia carries on.
                velocity = momentum;
            }

            if (horizontal && velocity[0] == 0 && Math.Abs(momentum[0]) > 1)
            {
                velocity = momentum;
            }

            if (vertical && prevVelocity[1] != 0)
            {
                //縦方向
                if (velocity[1] == 0)
                {
                    // Once an axis that was moving has stopped, any overscroll is snapped to the
                    // nearest end, 0 or 1.
                    var value = verticalNormalizedPosition;
                    if (value < 0)
                    {
                        verticalNormalizedPosition = 0;
                    }
                    else if (value > 1)
                    {
                        verticalNormalizedPosition = 1;
                    }
                }
            }

            if (horizontal && prevVelocity[0] != 0)
            {
                //横方向

                if (velocity[0] == 0)
                {
                    var value = horizontalNormalizedPosition;
                    if (value < 0)
                    {
                        horizontalNormalizedPosition = 0;
                    }
                    else if (value > 1)
                    {
                        horizontalNormalizedPosition = 1;
                    }
                }
            }

            // Not reached when movement is Unrestricted or inertia is off, because of the early
            // return above.
            UpdateMovementType();
        }

        /// <summary>
        /// スクロールバーの表示状態に合わせてScrollRectのスクロール方向の有効状態を上書きするメソッド
        /// </summary>
        private void UpdateMovementType()
        {
            // Skipped for Permanent scrollbars, and when the axis flag already matches the
            // scrollbar's active state.
            if (horizontalScrollbar != null && horizontalScrollbarVisibility != ScrollbarVisibility.Permanent && horizontal != horizontalScrollbar.gameObject.activeSelf)
            {
                //horizontalを　ScrollBarのアクティブをsetset
                horizontal = horizontalScrollbar.gameObject.activeSelf;

                //横スクロールの位置（上下を考慮した位置）
                var pos = horizontalScrollbar.direction == Scrollbar.Direction.LeftToRight ? 0 : 1;
                // A disabled axis is reset to its start: horizontally 0 for a left-to-right
                // scrollbar and 1 otherwise; vertically 1 for bottom-to-top and 0 otherwise.
                if (horizontal == false && horizontalNormalizedPosition != pos)
                {
                    horizontalNormalizedPosition = pos;
                }
            }

            if (verticalScrollbar != null && verticalScrollbarVisibility != ScrollbarVisibility.Permanent && vertical != verticalScrollbar.gameObject.activeSelf)
            {
                vertical = verticalScrollbar.gameObject.activeSelf;
                //縦スクロールの位置（上下を考慮した位置）
                var pos = verticalScrollbar.direction == Scrollbar.Direction.BottomToTop ? 1 : 0;

                if (vertical == false && verticalNormalizedPosition != pos)
                {
                    verticalNormalizedPosition = pos;
                }
            }
        }
        public IObservable<Null> BeginDrag { get { return _beginDrag;} }

        public override void OnBeginDrag(PointerEventData eventData)
        {
            base.OnBeginDrag(eventData);
            _beginDrag.OnNext(null);
        }
    }
}
