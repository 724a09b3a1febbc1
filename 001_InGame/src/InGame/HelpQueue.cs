/*
 * Holds help display requests until the game reaches the state each one names. Put adds to a
 * request queue. Transfer moves the requests that match a given state into a play queue and keeps
 * the rest. TakeHelps then empties the play queue into an array, and it must run before the next
 * Transfer.
 */
using BrateVo.DotRike;
using System.Collections.Generic;

namespace InGame {

    /// <summary>
    /// ヘルプ表示のリクエストを管理するキュー
    /// </summary>
    public class HelpQueue {
        /// <summary>
        /// ヘルプ情報
        /// </summary>
        public struct HelpRequest {
            public int HelpId { get; private set; }
            public GameState NextGameState { get; private set; }

            /// <summary>
            /// The : this() call zero-initialises the struct so its auto-properties can be assigned
            /// in the constructor.
            /// </summary>
            public HelpRequest(int helpId, GameState nextGameState) : this() {
                HelpId = helpId;
                NextGameState = nextGameState;
            }
        }

        /// <summary> ヘルプ情報のリクエストを保存するキュー </summary>
        private Queue<HelpRequest> _requestQueue = new Queue<HelpRequest>();

        /// <summary> ヘルプを表示するキュー </summary>
        private Queue<HelpRequest> _playQueue = new Queue<HelpRequest>();

        /// <summary>
        /// 再生対象キューの空チェック
        /// </summary>
        /// <remarks> ポーズ及びヘルプの状態を取得するために実装 </remarks>
        public bool ExistsPlayHelp { get => _playQueue.Count > 0; }

        /// <summary>
        /// キューの情報を削除する
        /// </summary>
        public void Clear() {
            _requestQueue.Clear();
            _playQueue.Clear();
        }

        /// <summary>
        /// ヘルプキューの移送する
        /// </summary>
        public bool Transfer(GameState targetGameState) {
            if (_requestQueue.Count == 0) return false; // 空の場合は、何も行わない

            // この時点では再生用キューは空のはず
            Assert.IsTrue(_playQueue.Count == 0);

            // キューの情報を仕分ける
            var sort = _requestQueue.Partition(e => e.NextGameState == targetGameState);

            // キューの移送
            foreach (var e in sort.Item1) _playQueue.Enqueue(e);

            // 対象外のリクエストはリクエストキューに残す
            _requestQueue.Clear(); // 一旦クリア
            foreach (var e in sort.Item2) _requestQueue.Enqueue(e);

            // This is true only when at least one request matched the target state, which is the
            // only time TakeHelps may be called.
            return _playQueue.Count > 0;
        }

        /// <summary>
        /// ヘルプリクエストを登録する
        /// </summary>
        /// <param name="helpId">ヘルプID</param>
        /// <param name="nextGameState">次のゲームステータス</param>
        public void Put(int helpId, GameState nextGameState) {
            _requestQueue.Enqueue(new HelpRequest(helpId, nextGameState));
        }

        /// <summary>
        /// 再生用キューのヘルプを取り出す
        /// </summary>
        public HelpRequest[] TakeHelps() {
            // この時点では再生用キューにヘルプがあるはず
            Assert.IsTrue(_playQueue.Count > 0);

            //再生用キューのコピーする
            var helps = _playQueue.ToArray();

            // 再生用キューから取り出したデータを削除する
            _playQueue.Clear();

            // The array is in play-queue order, and clearing the play queue lets the next Transfer
            // pass its assertion.
            return helps;
        }
    }
}
