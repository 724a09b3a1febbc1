/*
 * Base for skills that hit every enemy around the sender at once. Subclasses supply only the
 * per-target Apply; Use is sealed. Use collects the targets, runs one coroutine per target in
 * parallel, then waits for the message queue.
 */
using BrateVo.DotRike;
using System.Collections;
using System.Collections.Generic;

namespace InGame {
  public abstract class SkillApplyInRoom : SkillBase {
    protected SkillApplyInRoom(Skill skill, SkillOwner skillOwner) : base(skill, skillOwner) { }

    protected abstract IEnumerator Apply(CharacterBase target, MainSystem sys);

    protected IEnumerator[] ApplyStatusInRoom(Loc senderLoc, MainSystem sys) {
      // When the sender is not inside a room, only neighbouring enemies are targeted; in a room,
      // every enemy in it, including those at its outer entrances.
      var room = sys.Floor.FindRoom(senderLoc);
      var targets = room == null
                      ? sys.CollectNeighborEnemies(senderLoc)
                      : sys.CollectEnemyInRoomIncludingOuterEntrance(room);
      var coroutines = new List<IEnumerator>();

      for (int i = 0; i < targets.Length; i++) {
        var j = i;
        coroutines.Add(Apply(targets[j], sys));
      }

      return coroutines.ToArray();
    }

    public sealed override IEnumerator Use(CharacterBase sender, MainSystem sys) {
      var coroutines = ApplyStatusInRoom(sender.Loc, sys);

      // With no targets, it ends at once: nothing runs in parallel and no message wait happens.
      if (coroutines.Length == 0) {
        yield break;
      }

      yield return sys.Parallel(coroutines);

      // The skill stays running, one frame at a time, until all queued messages have been shown.
      while (sys.Msg.HasNextMessage) {
        yield return null;
      }
    }
  }
}
