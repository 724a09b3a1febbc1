using System.Collections;
using BrateVo.DotRike;

namespace InGame
{
    /// <summary>
    /// One action of one character in a turn. <see cref="ActUpdater"/> calls <see cref="UpdateAct"/> every frame:
    /// the first call spends the actor's act count and starts the action, as a coroutine on the main system or,
    /// for a manually updated act, through <see cref="Update"/> every frame. The act is finished once the run
    /// reports it (<see cref="_runFinished"/>), and then <see cref="OnFinished"/> runs.
    /// </summary>
    public abstract class Act
    {
        public CharacterBase Actor { get; private set; }

        public bool IsStarted { get; private set; }
        public bool IsFinished { get; private set; }
        public bool IsRunning => IsStarted && !IsFinished;

        /// <summary>Set by the run when its work is done.</summary>
        protected bool _runFinished;

        protected Act(CharacterBase actor)
        {
            Actor = actor;
        }

        /// <summary>How many of the actor's actions this turn the act uses.</summary>
        public virtual int ConsumptionActCount => 1;

        /// <summary>Whether a finished act of this kind is a point to save the interrupted run at.</summary>
        public virtual bool ShouldSaveInterruptionData => false;

        /// <summary>Whether the act still runs when its actor has died before it.</summary>
        public virtual bool IsKeepEvenIfActorDead => false;

        public virtual bool IsMoveNextFloorRequested => false;

        public virtual bool IsEscape => false;

        public virtual SkillEscapeDungeonType EscapeType => SkillEscapeDungeonType.Normal;

        /// <summary>An act that no longer makes sense is ended before it starts.</summary>
        public virtual bool IsInvalid()
        {
            return false;
        }

        /// <summary>Whether <see cref="Update"/> drives the act every frame instead of a coroutine.</summary>
        public virtual bool IsManualUpdate()
        {
            return false;
        }

        public virtual void Update(MainSystem sys)
        {
        }

        public void UpdateAct(MainSystem sys)
        {
            if (IsFinished)
            {
                return;
            }

            if (!IsStarted)
            {
                IsStarted = true;
                Actor.ConsumeActCount(ConsumptionActCount);
                if (!IsManualUpdate())
                {
                    new CoroutineWrapper(StartRun(sys), sys);
                }
            }

            if (IsManualUpdate() && !_runFinished)
            {
                Update(sys);
            }

            if (_runFinished)
            {
                IsFinished = true;
                OnFinished(sys);
            }
        }

        /// <summary>
        /// Ends an act that has not started without running it.
        /// </summary>
        public void Terminate()
        {
            IsStarted = true;
            IsFinished = true;
        }

        protected virtual IEnumerator StartRun(MainSystem sys)
        {
            yield return Run(sys);
            yield return RunAdditional(sys);
            _runFinished = true;
        }

        protected virtual IEnumerator Run(MainSystem sys)
        {
            yield break;
        }

        protected virtual IEnumerator RunAdditional(MainSystem sys)
        {
            yield break;
        }

        public virtual void OnFinished(MainSystem sys)
        {
        }

        /// <summary>
        /// The record a replay repeats this act from; acts that are not the player's own choice are not replayed.
        /// </summary>
        public virtual PlayerActRecord ToPlayerActRecord()
        {
            return PlayerActRecord.Discard;
        }

        protected static float GetMovingPositionZ(Loc src, Loc dst)
        {
            return SSCharacter.GetMovingPositionZ(src, dst);
        }
    }
}
