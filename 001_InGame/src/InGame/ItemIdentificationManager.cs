/*
 * Keeps the identified item master ids in an observable collection and exposes additions as
 * events, plus a cached array snapshot. The cache is rebuilt whenever the collection's count
 * changes, starting with an immediate rebuild at construction. The extension class separately
 * reads per-category identification flags.
 */
using System;
using UniRx;
using BrateVo.DotRike;
using System.Linq;
using System.Collections.Generic;

namespace InGame
{
    public class ItemIdentificationManager
    {
        /// <summary>
        /// Ids in insertion order; Identify keeps added ids unique.
        /// </summary>
        private ReactiveCollection<int> _identifiedMasterIds = new ReactiveCollection<int>();
        private int[] _cachedIdentifiedMasterIds;

        /// <summary>
        /// 識別済みマスターIDのシーケンス
        /// </summary>
        public IEnumerable<int> Items => _identifiedMasterIds;

        /// <summary>
        /// 識別イベントのシーケンスを返す。
        /// </summary>
        public IObservable<CollectionAddEvent<int>> ObserveIdentify() => _identifiedMasterIds.ObserveAdd();

        public ItemIdentificationManager(IEnumerable<int> initialIdentifiedMasterIds)
        {
            foreach (var i in initialIdentifiedMasterIds.EmptyIfNull())
            {
                _identifiedMasterIds.Add(i);
            }

            // Subscribed after the initial adds; the true argument makes UniRx emit the current
            // count at once, so the cache exists before any call to GetIdentifiedMasterIds.
            _identifiedMasterIds.ObserveCountChanged(true).Subscribe(n => UpdateCache(n));
        }

        /// <summary>
        /// アイテムを識別済みにする。
        /// </summary>
        /// <param name="masterId"></param>
        public void Identify(int masterId)
        {
            // Linear search; a repeated id neither grows the list nor raises an identify event.
            if (IsIdentified(masterId)) return;
            _identifiedMasterIds.Add(masterId);
        }

        /// <summary>
        /// 指定したmasterIdが識別済みかどうかを返す。
        /// </summary>
        /// <param name="masterId"></param>
        /// <returns></returns>
        public bool IsIdentified(int masterId) => _identifiedMasterIds.IndexOf(masterId) != -1;

        /// <summary>
        /// 識別済みのmasterIdを配列で返す。
        /// この関数で返した配列の値を変更してしまうと次回この関数を呼ぶまで不整合が起こるので、
        /// 決して変更しないようにすること。
        /// </summary>
        /// <returns></returns>
        public int[] GetIdentifiedMasterIds() => _cachedIdentifiedMasterIds;

        void UpdateCache(int n)
        {
            _cachedIdentifiedMasterIds = _identifiedMasterIds.ToArray();

        }
    }

    /// <summary>
    /// ItemIdentificationTypeの拡張メソッド。
    /// </summary>
    public static class ItemIdentificationTypeExtensions
    {
        /// <summary>
        /// 指定したタイプが未識別アイテムかどうかを返す。
        /// </summary>
        /// <param name="type"></param>
        /// <param name="itemType"></param>
        /// <returns></returns>
        public static bool IsUnidentified(this ItemIdentificationType type, ItemCategoryType itemType) => itemType switch
        {
            ItemCategoryType.Accessory => (type & ItemIdentificationType.Accessory) == 0,
            ItemCategoryType.Arrow => (type & ItemIdentificationType.Arrow) == 0,
            ItemCategoryType.Food => (type & ItemIdentificationType.Food) == 0,
            ItemCategoryType.Gold => (type & ItemIdentificationType.Gold) == 0,
            ItemCategoryType.Magic => (type & ItemIdentificationType.Magic) == 0,
            ItemCategoryType.Potion => (type & ItemIdentificationType.Potion) == 0,
            ItemCategoryType.Shield => (type & ItemIdentificationType.Shield) == 0,
            ItemCategoryType.Wand => (type & ItemIdentificationType.Wand) == 0,
            ItemCategoryType.Weapon => (type & ItemIdentificationType.Weapon) == 0,
            _ => false,
        };

        /// <summary>
        /// 指定したタイプが識別済みアイテムかどうかを返す。
        /// </summary>
        /// <param name="type"></param>
        /// <param name="itemType"></param>
        /// <returns></returns>
        public static bool IsIdentified(this ItemIdentificationType type, ItemCategoryType itemType) => !IsUnidentified(type, itemType);
    }
}
