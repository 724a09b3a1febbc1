/*
 * Three records: who goes on an expedition, the expedition under way with its end time, and what
 * one brought back. The first two store master ids. Their master objects are JsonIgnore'd and have
 * internal setters, to be filled by code in the same assembly after loading. ExpeditionResult
 * holds its master object directly rather than an id.
 */
using System;
using System.Text.Json.Serialization;

namespace BrateVo.DotRike
{
    /// <summary>
    /// Who goes on an expedition.
    /// </summary>
    public class ExpeditionCharacter
    {
        public int CharacterMasterId { get; private set; }

        public ExpeditionCharacterType CharacterType { get; private set; }

        /// <summary>
        /// Null until it is set from CharacterMasterId; not saved.
        /// </summary>
        [JsonIgnore]
        public CharacterMaster CharacterMaster { get; internal set; }

        public ExpeditionCharacter(int characterMasterId, ExpeditionCharacterType characterType)
        {
            CharacterMasterId = characterMasterId;
            CharacterType = characterType;
        }
    }

    /// <summary>
    /// The expedition under way.
    /// </summary>
    public class CurrentExpedition
    {
        public int ExpeditionMasterId { get; private set; }

        public ExpeditionCharacter Character { get; private set; }

        /// <summary>
        /// An absolute instant. For example, an EndTime 90 seconds ahead gives a RemainingTime of
        /// 00:01:30, and 30 seconds after the end it gives -00:00:30.
        /// </summary>
        public DateTimeOffset EndTime { get; private set; }

        /// <summary>
        /// Null until it is set from ExpeditionMasterId; not saved.
        /// </summary>
        [JsonIgnore]
        public ExpeditionMaster ExpeditionMaster { get; internal set; }

        /// <summary>
        /// Time left by this machine's clock; negative once the expedition is over.
        /// </summary>
        [JsonIgnore]
        public TimeSpan RemainingTime => EndTime - DateTimeOffset.UtcNow;

        public CurrentExpedition(int expeditionMasterId, ExpeditionCharacter character, DateTimeOffset endTime)
        {
            ExpeditionMasterId = expeditionMasterId;
            Character = character;
            EndTime = endTime;
        }
    }

    /// <summary>
    /// What a finished expedition brought back.
    /// </summary>
    public class ExpeditionResult
    {
        public ExpeditionMaster ExpeditionMaster { get; private set; }

        public ExpeditionCharacter Character { get; private set; }

        /// <summary>
        /// Stored as given; a null array is kept as null.
        /// </summary>
        public Item[] Items { get; private set; }

        public ExpeditionResult(ExpeditionMaster expeditionMaster, ExpeditionCharacter character, Item[] items)
        {
            ExpeditionMaster = expeditionMaster;
            Character = character;
            Items = items;
        }
    }
}
