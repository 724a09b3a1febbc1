using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using WelneLio;
using WelneLio.Inventories;
using WelneLio.Randoms;

namespace BrateVo.DotRike.Game.Children
{
    /// <summary>
    /// Expeditions: a character goes away for some minutes for tickets and comes back with items.
    /// A paid expedition opens only with a confirmed purchase of its product.
    /// </summary>
    public class ExpeditionModel
    {
        /// <summary>
        /// How far this machine's clock may stray from the time source before it is distrusted.
        /// </summary>
        static readonly TimeSpan ClockTolerance = TimeSpan.FromMinutes(5);

        readonly GameModel _game;
        readonly Subject<int> _expeditionTicketChanged = new Subject<int>();
        readonly Subject<IInventoryItemChangedArg<ActionRecordExpedition>> _unlockedChanged = new Subject<IInventoryItemChangedArg<ActionRecordExpedition>>();

        public InventoryItem<CurrentExpedition> CurrentExpedition { get; private set; }

        internal ExpeditionModel(GameModel game)
        {
            _game = game;
            CurrentExpedition = new InventoryItem<CurrentExpedition>(null);
        }

        SyncResult Data => _game.Data;

        MasterRepository Masters => _game.Masters;

        public int FreeExpeditionTicket => Data.FreeExpeditionTicket;

        public int PurchasedExpeditionTicket => Data.PurchasedExpeditionTicket;

        public int ExpeditionTicket => FreeExpeditionTicket + PurchasedExpeditionTicket;

        public ObservableEvent<int> ExpeditionTicketChanged => new ObservableEvent<int>(_expeditionTicketChanged);

        public IObservable<IInventoryItemChangedArg<ActionRecordExpedition>> UnlockedChanged => _unlockedChanged;

        /// <summary>
        /// Adds (or, negative, takes) free tickets.
        /// </summary>
        public void AddExpeditionTicket(int count)
        {
            Data.FreeExpeditionTicket = Math.Max(0, Data.FreeExpeditionTicket + count);
            _game.Save();
            _expeditionTicketChanged.OnNext(ExpeditionTicket);
        }

        public bool IsUnlocked(int expeditionMasterId)
        {
            var expedition = Masters.GetExpedition(expeditionMasterId);
            return expedition != null && _game.IsMet(expedition.UnlockCondition);
        }

        /// <summary>
        /// Sends a character; its tickets are taken, free ones first. Null when the expedition is
        /// locked, another is under way, or the tickets are short.
        /// </summary>
        public CurrentExpedition StartExpedition(int expeditionMasterId, ExpeditionCharacter character)
        {
            var expedition = Masters.GetExpedition(expeditionMasterId);
            if (expedition == null || CurrentExpedition.Item != null || !IsUnlocked(expeditionMasterId) || ExpeditionTicket < expedition.RequiredTicketCount)
            {
                return null;
            }
            var free = Math.Min(Data.FreeExpeditionTicket, expedition.RequiredTicketCount);
            Data.FreeExpeditionTicket -= free;
            Data.PurchasedExpeditionTicket -= expedition.RequiredTicketCount - free;
            Data.CurrentExpedition = new CurrentExpedition(expedition.Id, character, DateTimeOffset.UtcNow.AddMinutes(expedition.Minutes));
            _game.Save();
            _expeditionTicketChanged.OnNext(ExpeditionTicket);
            Refresh();
            return CurrentExpedition.Item;
        }

        /// <summary>
        /// Brings the expedition back with its rewards in the storehouse. With a date it is
        /// finished early (after an advertisement), which counts against the day's limit.
        /// </summary>
        public ExpeditionResult FinishExpedition(DateTimeOffset? completeInstantlyDate)
        {
            var current = CurrentExpedition.Item;
            if (current == null)
            {
                return null;
            }
            var expedition = current.ExpeditionMaster;
            if (completeInstantlyDate.HasValue)
            {
                var log = Data.ExpeditionCompleteInstantlyLog;
                var count = log != null && log.DateTime.UtcDateTime.Date == completeInstantlyDate.Value.UtcDateTime.Date ? log.Count : 0;
                Data.ExpeditionCompleteInstantlyLog = new ExpeditionCompleteInstantlyLog { DateTime = completeInstantlyDate.Value, Count = count + 1 };
            }
            var record = GetRecord(expedition.Id);
            var random = new XorshiftRandom();
            // One item is brought back: drawn from the just-once table on a first finish, else from the rewards.
            var table = record.FinishedCount == 0 && expedition.JustOnceItemLotteryTable != null ? expedition.JustOnceItemLotteryTable.Rewards : expedition.Rewards;
            var drawn = ProbabilityTable.Choose(table ?? Enumerable.Empty<ItemLotteryItem>(), random);
            var items = new List<Item>();
            if (drawn != null)
            {
                var item = _game.ItemModel.NewItem(drawn.ItemMaster, drawn.Value);
                Data.StorehouseItems.Add(item);
                items.Add(item);
            }
            record.FinishedCount++;
            Data.CurrentExpedition = null;
            _game.Save();
            _game.ItemModel.Refresh();
            _game.Repository.Refresh();
            Refresh();
            _game.CharacterModel.Refresh();
            _unlockedChanged.OnNext(new InventoryItemChangedArg<ActionRecordExpedition>(null, new ActionRecordExpedition(expedition.Id)));
            return new ExpeditionResult(expedition, current.Character, items.ToArray());
        }

        /// <summary>
        /// Whether this machine's clock agrees with the time source: null when the source cannot
        /// be read, false when the clock is off.
        /// </summary>
        public bool? ConfirmTime()
        {
            var serverTime = TimeServer.TimeServerClient.GetTime();
            if (serverTime == null)
            {
                return null;
            }
            return (DateTimeOffset.UtcNow - serverTime.Value).Duration() <= ClockTolerance;
        }

        /// <summary>
        /// Early finishes left today.
        /// </summary>
        public int GetCompleteInstantlyRemainingCount()
        {
            var log = Data.ExpeditionCompleteInstantlyLog;
            var today = log != null && log.DateTime.UtcDateTime.Date == DateTimeOffset.UtcNow.UtcDateTime.Date ? log.Count : 0;
            return Math.Max(0, Masters.ExpeditionSettingMaster.CompleteInstantlyLimit - today);
        }

        /// <summary>
        /// The time of an early finish, when one is left today.
        /// </summary>
        public bool TryGetExpeditionCompleteInstantlyDate(out DateTimeOffset serverTime)
        {
            serverTime = TimeServer.TimeServerClient.GetTime() ?? DateTimeOffset.UtcNow;
            return GetCompleteInstantlyRemainingCount() > 0;
        }

        public void DebugClearCompleteInstantlyLog()
        {
            Data.ExpeditionCompleteInstantlyLog = null;
            _game.Save();
            _game.Repository.Refresh();
        }

        internal int GetFinishedCount(int expeditionMasterId)
        {
            var record = Data.Expeditions.FirstOrDefault(x => x.ExpeditionMasterId == expeditionMasterId);
            return record == null ? 0 : record.FinishedCount;
        }

        internal void OnProductPurchased()
        {
            _expeditionTicketChanged.OnNext(ExpeditionTicket);
            _unlockedChanged.OnNext(new InventoryItemChangedArg<ActionRecordExpedition>(null, null));
        }

        ExpeditionRecord GetRecord(int expeditionMasterId)
        {
            var record = Data.Expeditions.FirstOrDefault(x => x.ExpeditionMasterId == expeditionMasterId);
            if (record == null)
            {
                record = new ExpeditionRecord { ExpeditionMasterId = expeditionMasterId };
                Data.Expeditions.Add(record);
            }
            return record;
        }

        internal void Refresh()
        {
            var current = Data.CurrentExpedition;
            if (current != null)
            {
                current.ExpeditionMaster = Masters.GetExpedition(current.ExpeditionMasterId);
                current.Character.CharacterMaster = Masters.GetCharacter(current.Character.CharacterMasterId);
            }
            CurrentExpedition.Set(current);
        }
    }

    /// <summary>
    /// An expedition whose state changed.
    /// </summary>
    public class ActionRecordExpedition
    {
        public int? ExpeditionMasterId { get; private set; }

        public ActionRecordExpedition(int? expeditionMasterId)
        {
            ExpeditionMasterId = expeditionMasterId;
        }
    }
}
