/*
 * Moves a focus cursor through a vertical list in a ScrollRect with gamepad Up and Down, and
 * scrolls so that the focused item stays in view. The constructor finds the Selector on the
 * ScrollRect's content and subscribes to its DataContextChanged. When GamePadController.IsEnabled
 * is false, it only sets each item's highlighted colour to its normal colour and stops there.
 * Otherwise Up and Down call UpdateCursor, which clamps _cursorIndex to the active items, runs
 * Scroll and selects the item's Selectable; the first data change that finds items also registers
 * an A-button handler. Every subscription goes into one CompositeDisposable, which Dispose
 * releases.
 */
namespace BrateVo.DotRike.UI
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive.Disposables;
    using WelneLio;
    using WelneLio.UI.Controls;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    /// <summary>リストスクロール用のゲームパッド</summary>
    /// 横並びだったりするとこれでは動かない
    public class GamePadScroll : IDisposable
    {
        /// <summary>SCROLLRECTに紐づいているGridLayoutのコンポーネント</summary>
        GridLayoutGroup _gridLayoutGroup;

        /// <summary>SCROLLRECT</summary>
        /// Scroll系のスクリプトは大体使える(Scrollbarとか)
        ScrollRect _scrollRect;

        /// <summary>Viewportのオブジェクト</summary>
        RectTransform _viewportRectransform;

        /// <summary>ボタンを配置しているリスト</summary>
        Selector _listView;

        /// <summary>リストスクロールのセレクタ位置</summary>
        int _cursorIndex;

        /// <summary>UnityGameObjectを配列状にしてリストの要素を配列にする</summary>
        IEnumerable<GameObject> Items { get { return _listView.Items.Where(x => x.activeInHierarchy); } }

        /// <summary>リストにある要素の数</summary>
        int ItemsCount { get { return Items.Count(); } }

        /// <summary>対象のリスト要素のGameObject格納</summary>
        RectTransform Item { get { return ItemsCount > 0 ? Items.ElementAt(_cursorIndex).GetComponent<RectTransform>() : null; } }

        /// <summary>購読をまとめて破棄するためのコンテナ</summary>
        CompositeDisposable _disposables = new CompositeDisposable();

        /// <summary>リストビューのスクロールを調整している</summary>
        /// <param name="gamePad">コントローラーの処理が格納</param>
        /// <param name="scrollRect">Scroll処理を格納しているscriptが格納</param>
        /// <param name="selected">リスト項目のInitを渡し実行</param>
        public GamePadScroll(GamePadController gamePad, ScrollRect scrollRect, Action<int> selected)
        {
            // ScrollView追加部分を記述
            _scrollRect = scrollRect;
            // The ScrollRect's content is the list's parent object. Items re-reads the Selector's
            // active children on every access, so counts and indexes follow the current hierarchy.
            var contentRect = scrollRect.content;
            _listView = contentRect.GetComponent<Selector>();

            // IsEnabled Debug用
            if (GamePadController.IsEnabled == false)
            {
                // 初期化
                _disposables.Add(_listView.DataContextChanged.Subscribe(() => {
                    // TEMP: GamePad off時はnavigation切るようにしたので、navigationがhighlight時にフォーカス状態の色にしてくれる機能（_colors.highlightedColor）が無くなった。
                    // 一時的に色を上書きしておく
                    foreach (var it in Items)
                    {
                        var selectable = it.GetComponent<Selectable>();
                        if (selectable == null)
                        {
                            continue;
                        }
                        // Selectable.colors is a ColorBlock struct, so it is copied, changed and
                        // assigned back for the change to take effect.
                        var colors = selectable.colors;
                        colors.highlightedColor = colors.normalColor;
                        selectable.colors = colors;
                    }
                }));
                // Returning here leaves _gridLayoutGroup and _viewportRectransform unset and adds
                // no gamepad handlers, so UpdateCursor and Scroll never run in this mode.
                return;
            }
            // 接続していた場合GamePad用の機能を動かす
            _gridLayoutGroup = contentRect.GetComponent<GridLayoutGroup>();

            _viewportRectransform = scrollRect.viewport;

            // Captured by the handler below, so the A-button subscription is added only once: on
            // the first data change that sees at least one item.
            var initialized = false;
            _disposables.Add(gamePad.Up.On.Subscribe(() => UpdateCursor(-1)));
            _disposables.Add(gamePad.Down.On.Subscribe(() => UpdateCursor(1)));
            _disposables.Add(_listView.DataContextChanged.Subscribe(() =>
            {
                // UpdateCursor(0) clamps, scrolls and focuses the first item. With an empty list
                // the clamp turns 0 into ItemsCount - 1 = -1 and returns before scrolling, which
                // is why the A-button delegates check for a negative index.
                _cursorIndex = 0;
                UpdateCursor(0);
                // 最初に ItemsControl の DataContext が設定され、（ItemsSource があった場合は再生成される）
                // その後しばらくしてから、ItemsContainerPool 内のプールから実際のスロット（設定された「個数」と「仮想化幅」）が割り当てられる。
                // この 2段構造の仕組みから、
                // 最初の DataContext 設定時には ItemsControl.Items は空となるため RemoteMenu.Scroll.Item は取れない。
                if (!initialized && ItemsCount > 0)
                {
                    initialized = true;
                    // The first delegate picks the Button to act on: the item's own Button, else
                    // one among its children, or null when the cursor is out of range. The second
                    // calls selected with the cursor index under the same check, which recounts
                    // Items at press time.
                    _disposables.Add(gamePad.ButtonDown(GamePadController.ButtonType.A, () =>
                    {
                        if (_cursorIndex < 0 || _cursorIndex >= ItemsCount)
                        {
                            return null;
                        }
                        var button = Item.gameObject.GetComponent<Button>();
                        if (button == null)
                        {
                            button = Item.gameObject.GetComponentInChildren<Button>();
                        }
                        return button;
                    }, () => { if (_cursorIndex >= 0 && _cursorIndex < ItemsCount) selected(_cursorIndex); }));
                }
            }));
        }

        /// <summary>スクロール位置を変更する
        /// マイナスだと上へスクロール、ブラスだと下へスクロール
        /// 0でスクロールなし
        /// 計算して、移動距離を取得しスクロールしている
        /// </summary>
        /// <param name="addIndex">スクロールする数を指定する</param>
        private void UpdateCursor(int addIndex)
        {
            // With 5 active items, cursor 4 plus Down gives 5, which is clamped to 4; cursor 0
            // plus Up gives -1, which is clamped to 0.
            _cursorIndex += addIndex;
            if (_cursorIndex < 0)
            {
                // 最初のオブジェクトより 上だった場合は戻す
                _cursorIndex = 0;
            }
            else if (_cursorIndex >= ItemsCount)
            {
                // 最後のオブジェクトより 下だった場合は戻す
                _cursorIndex = ItemsCount - 1;
            }

            // Reached only with an empty list, where the clamp above has left _cursorIndex at -1;
            // returning keeps Scroll and ElementAt from using it.
            if (ItemsCount == 0)
            {
                // Itemsが存在しなかったらreturn
                return;
            }

            // 移動値を計算して、移動する
            Scroll(_cursorIndex);

            // GameObjectを取得
            var target = Items.ElementAt(_cursorIndex);
            // UISelectableを取得
            var selectable = target.GetComponent<Selectable>();
            // ボタンの配置をずらしている場合は、子要素で取得する
            if (selectable == null)
            {
                // If neither the item nor its children hold a Selectable, the focus is left as it
                // is.
                selectable = target.GetComponentInChildren<Selectable>();
            }
            if (selectable == null)
            {
                return;
            }

            // 既にどれかのボタンにフォーカスが当たっているなら選択状態は解除
            if (EventSystem.current.currentSelectedGameObject != null)
            {
                // SetSelectedGameObject ignores a request for the object already selected.
                // Clearing first makes re-selecting the same item, as when the cursor is clamped
                // at either end, go through a fresh select.
                EventSystem.current.SetSelectedGameObject(null);
            }

            // フォーカスを当てて、動かす
            selectable.Select();
        }

        /// <summary>Objectの破棄</summary>
        public void Dispose()
        {
            _disposables.Dispose();
        }

        /// <summary>
        /// リストのスクロールを実行する
        /// OcScrollRectで設定したデフォルトの値を使って、計算している
        /// </summary>
        /// <param name="nodeIndex">スクロールしたいリストの場所を指定する</param>
        void Scroll(int nodeIndex)
        {
            // リスト要素間の間隔を取得
            float spacingY = _gridLayoutGroup.spacing.y;
            // スクロールバーの値(揺らす位置を取るために)
            float normalized = 1 - _scrollRect.verticalNormalizedPosition;
            // リストにあるオブジェクトの数
            var itemCount = ItemsCount;
            // クロールオブジェクトのサイズ
            float viewportHeight = _viewportRectransform.rect.size.y;
            // Objectの中心がどこにあるか求める
            float halfHeight = viewportHeight / 2;
            // リスト要素一つ分の高さ（間隔込み）
            float totalHeightPlusSpacing = Item.sizeDelta.y + spacingY;
            // スクロールした位置。スクロールバーをHeightをかけることで、座標が求まる
            float scrolledY = (totalHeightPlusSpacing * itemCount - viewportHeight) * normalized + halfHeight;
            // 表示している幅を元にした時の上の幅
            float scrolledHeight = scrolledY - halfHeight;
            // 表示している幅を元にした時の下の幅
            float scrolledFloor = scrolledY + halfHeight;

            // リスト要素が上にはみ出してた場合、Scrollを上にずらす
            float upperY = totalHeightPlusSpacing * nodeIndex + totalHeightPlusSpacing / 2;
            // Positions run downward from the content top, one item per row of height h = item
            // height + spacing. The visible window starts at range * (1 -
            // verticalNormalizedPosition), where range = h * count - viewportHeight. An item
            // counts as out of view once its centre, upperY, leaves that window. Example: h = 100,
            // 10 items and viewport 300 give range 700; at the top the window is 0..300, so item 3
            // with centre 350 takes the lower branch.
            if (scrolledHeight > upperY)
            {
                // Puts the item's top edge at the window top. For item 0 this gives 0, so the
                // normalized position becomes 1, the very top.
                float nY = totalHeightPlusSpacing * nodeIndex / (totalHeightPlusSpacing * itemCount - viewportHeight);
                _scrollRect.verticalNormalizedPosition = 1 - nY;
            }
            // リスト要素が下にはみ出してた場合、Scrollを下にずらす
            else if (upperY > scrolledFloor)
            {
                // Puts the item's bottom edge plus one spacing at the window bottom. Continuing
                // the example with spacing 10, item 3 gives (400 + 10 - 300) / 700 ≈ 0.157, so the
                // position becomes about 0.843 and the window covers 110..410.
                float nextY = (totalHeightPlusSpacing * (nodeIndex + 1) + spacingY - viewportHeight) / (totalHeightPlusSpacing * itemCount - viewportHeight);
                _scrollRect.verticalNormalizedPosition = 1 - nextY;
            }
        }
    }
}
