/*
 * Holds one finished dungeon run as stored data. All values come in through the constructor and
 * are read-only afterwards, except IsProtected and the internally set Rank. The master objects are
 * JsonIgnore'd, so they are not saved. SetRepository rebuilds them from the stored ids and returns
 * the same object. Changes to IsProtected are pushed to ProtectedChanged subscribers.
 */
using System;
using System.Reactive.Subjects;
using System.Text.Json.Serialization;

namespace BrateVo.DotRike
{
    /// <summary>
    /// One finished run, kept in the ranking and the history; its Date is its key.
    /// </summary>
    public class AdventureResult
    {
        /// <summary>
        /// Emits each real change of IsProtected. The constructor writes the backing field
        /// directly, so the starting value is never emitted.
        /// </summary>
        readonly Subject<bool> _protectedChanged = new Subject<bool>();
        bool _isProtected;

        /// <summary>
        /// Also names the replay file: ReplayDataFileNamePrefix appends Date.UtcTicks to "replay_".
        /// Two results with the same instant therefore share a file name.
        /// </summary>
        public DateTimeOffset Date { get; private set; }

        public int DungeonMasterId { get; private set; }

        public int CharacterMasterId { get; private set; }

        public DungeonResultType ResultType { get; private set; }

        /// <summary>
        /// The outline of the run's end: the first line the floor, the rest how it ended.
        /// </summary>
        public string ResultContent { get; private set; }

        public int Score { get; private set; }

        public int Level { get; private set; }

        public int Exp { get; private set; }

        public int Gold { get; private set; }

        public int MaxHp { get; private set; }

        public int Power { get; private set; }

        public int MaxPower { get; private set; }

        public int ElapsedSeconds { get; private set; }

        public int ElapsedTurns { get; private set; }

        /// <summary>
        /// Never null after construction; it is an empty array when none was given.
        /// </summary>
        public int[] LapRecordsSeconds { get; private set; }

        public bool IsStartFromCheckpoint { get; private set; }

        public bool IsBoosted { get; private set; }

        public Ability BoostAbility { get; private set; }

        public SealType? Sealed { get; private set; }

        public Item Weapon { get; private set; }

        public Item Shield { get; private set; }

        public Item Accessory { get; private set; }

        /// <summary>
        /// The item master id of the headgear worn, if any.
        /// </summary>
        public int? Headgear { get; private set; }

        public bool IsProtected
        {
            get { return _isProtected; }
            set
            {
                // Setting the same value again emits nothing, so subscribers see only transitions.
                // For example, setting true twice from false emits true once.
                if (_isProtected == value) return;
                _isProtected = value;
                _protectedChanged.OnNext(value);
            }
        }

        /// <summary>
        /// Position in the ranking of its dungeon, from 1; 0 outside the ranking.
        /// </summary>
        [JsonIgnore]
        public int Rank { get; internal set; }

        /// <summary>
        /// Exposed only as IObservable, so outside code can subscribe but not emit. A Subject does
        /// not replay, so a new subscriber gets later changes only, not the current value.
        /// </summary>
        [JsonIgnore]
        public IObservable<bool> ProtectedChanged => _protectedChanged;

        /// <summary>
        /// Null until SetRepository runs. Because it is JsonIgnore'd, it is rebuilt from
        /// DungeonMasterId each time rather than stored.
        /// </summary>
        [JsonIgnore]
        public DungeonMaster DungeonMaster { get; private set; }

        [JsonIgnore]
        public CharacterMaster CharacterMaster { get; private set; }

        [JsonIgnore]
        public ItemMaster HeadgearItemMaster { get; private set; }

        /// <summary>
        /// The name the run's replay file is saved under.
        /// </summary>
        [JsonIgnore]
        public string ReplayDataFileNamePrefix => "replay_" + Date.UtcTicks;

        /// <summary>
        /// A null resultContent becomes "" and a null lapRecordsSeconds becomes an empty array, so
        /// readers can skip null checks on those two. Weapon, Shield, Accessory and Headgear stay
        /// null when absent.
        /// </summary>
        public AdventureResult(DateTimeOffset date, int dungeonMasterId, int characterMasterId, DungeonResultType resultType,
            string resultContent, int score, int level, int exp, int gold, int maxHp, int power, int maxPower,
            int elapsedSeconds, int elapsedTurns, int[] lapRecordsSeconds, bool isStartFromCheckpoint, bool isBoosted,
            Ability boostAbility, SealType? @sealed, Item weapon, Item shield, Item accessory, int? headgear, bool isProtected)
        {
            Date = date;
            DungeonMasterId = dungeonMasterId;
            CharacterMasterId = characterMasterId;
            ResultType = resultType;
            ResultContent = resultContent ?? "";
            Score = score;
            Level = level;
            Exp = exp;
            Gold = gold;
            MaxHp = maxHp;
            Power = power;
            MaxPower = maxPower;
            ElapsedSeconds = elapsedSeconds;
            ElapsedTurns = elapsedTurns;
            LapRecordsSeconds = lapRecordsSeconds ?? new int[0];
            IsStartFromCheckpoint = isStartFromCheckpoint;
            IsBoosted = isBoosted;
            BoostAbility = boostAbility;
            Sealed = @sealed;
            Weapon = weapon;
            Shield = shield;
            Accessory = accessory;
            Headgear = headgear;
            // Writes the field, not the property, so building a result from stored data raises no
            // ProtectedChanged event.
            _isProtected = isProtected;
        }

        /// <summary>
        /// Joins the masters the result refers to.
        /// </summary>
        public AdventureResult SetRepository(MasterRepository masters)
        {
            // Looks the masters up by the stored ids. It must run before DungeonMaster,
            // CharacterMaster or HeadgearItemMaster are read, since they stay null until then.
            DungeonMaster = masters.GetDungeon(DungeonMasterId);
            CharacterMaster = masters.GetCharacter(CharacterMasterId);
            // A run without headgear (Headgear null) leaves HeadgearItemMaster null and does no
            // lookup.
            HeadgearItemMaster = Headgear.HasValue ? masters.GetItem(Headgear.Value) : null;
            // Each worn item joins its own masters; empty slots are skipped.
            if (Weapon != null) Weapon.SetRepository(masters);
            if (Shield != null) Shield.SetRepository(masters);
            if (Accessory != null) Accessory.SetRepository(masters);
            // Returns this, so a loaded result can be joined in one expression, such as
            // results.Select(r => r.SetRepository(m)).
            return this;
        }
    }
}
