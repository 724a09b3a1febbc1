/*
 * Baby dragon fire breath. FireBreath plays the sound and waits for the spit animation. It then
 * starts a background coroutine that restores the walk animation, and finds the first character in
 * front along the dragon's facing. It flies a rotated fireball from an offset, screen-clamped
 * start to the found end point, then destroys it. If a character was found, fire-attributed random
 * damage from Value1 to Value2 is dealt to it. It finishes only once the walk animation is back.
 */
using System;
using System.Collections;
using WelneLio.Audio;
using BrateVo.DotRike;
using UnityEngine;
using BrateVo.DotRike.ResourceModel;

namespace InGame {
  public class SkillBabyDragonFireBreath : SkillBase {
    protected override SkillDamageAttribute DamageAttributes => SkillDamageAttribute.Fire;

    public SkillBabyDragonFireBreath(Skill skill, SkillOwner skillOwner)
      : base(skill, skillOwner) {
    }

    protected IEnumerator Spit(CharacterBase enemy) {
      enemy.PlayAttack();
      yield return enemy.WaitAnimation(6);
    }

    /// <summary>
    /// Polls every frame until the attack animation stops, then switches to walking; it runs beside
    /// FireBreath through a CoroutineWrapper.
    /// </summary>
    protected IEnumerator RestoreWalk(CharacterBase enemy) {
      while (enemy.IsAnimationRunning()) {
        yield return null;
      }
      enemy.PlayWalk();
    }

    /// <summary>
    /// The z rotation steps 45 degrees per direction: S is 0, SE 45, E 90, NE 135, N 180, NW 225, W
    /// 270, SW 315. An unlisted value falls back to 45, the same as SE.
    /// </summary>
    float CalcFireballAngle(Dir dir) {
      switch (dir) {
        case Dir.N:
          return 180f;
        case Dir.NE:
          return 135f;
        case Dir.E:
          return 90f;
        case Dir.SE:
          return 45f;
        case Dir.S:
          return 0f;
        case Dir.SW:
          return 315f;
        case Dir.W:
          return 270f;
        case Dir.NW:
          return 225f;
        default:
          return 45f;
      }
    }

    /// <summary>
    /// Built at the origin and only rotated here; its position is driven later by the lerp in
    /// FireBreath.
    /// </summary>
    GameObject CreateFireball(Dir dir) {
      var ss = SSEffect.GetFireGameObject(Vector3.zero);
      ss.transform.rotation = Quaternion.Euler(0f, 0f, CalcFireballAngle(dir));
      var sr = Library_SpriteStudio.Utility.Parts.RootGetChild(ss);
      sr.AnimationPlay(
        sr.IndexGetAnimation("fireball"), 0, -1, 0f,
        Script_SpriteStudio_Root.PlayStyle.NO_CHANGE, "", int.MinValue, "", int.MaxValue);

      return ss;
    }

    /// <summary>
    /// Shifts the start and end by fractions of the map chip size per direction. For example,
    /// facing E with a chip size of 64 gives a start offset of (44.8, 12.8) and an end offset of
    /// (0, 12.8). N and S move only the start; an unlisted direction moves neither.
    /// </summary>
    Tuple<Vector3, Vector3> AdjustOrbital(Vector3 src, Vector3 dst, Dir dir) {
      Vector3 srcOffset = Vector3.zero;
      Vector3 dstOffset = Vector3.zero;
      var mapChipSize = Config.ActualMapChipSize;

      switch (dir) {
        case Dir.N:
          srcOffset = new Vector3(0f, mapChipSize * 0.8f);
          break;
        case Dir.NE:
          srcOffset = new Vector3(mapChipSize * 0.3f, mapChipSize * 0.3f);
          dstOffset = new Vector3(0f, mapChipSize * 0.3f);
          break;
        case Dir.E:
          srcOffset = new Vector3(mapChipSize * 0.7f, mapChipSize * 0.2f);
          dstOffset = new Vector3(0f, mapChipSize * 0.2f);
          break;
        case Dir.SE:
          srcOffset = new Vector3(mapChipSize * 0.4f, -mapChipSize * 0.1f);
          dstOffset = new Vector3(0f, mapChipSize * 0.1f);
          break;
        case Dir.S:
          srcOffset = new Vector3(0f, -mapChipSize * 0.2f);
          break;
        case Dir.SW:
          srcOffset = new Vector3(-mapChipSize * 0.4f, -mapChipSize * 0.1f);
          dstOffset = new Vector3(0f, mapChipSize * 0.1f);
          break;
        case Dir.W:
          srcOffset = new Vector3(-mapChipSize * 0.7f, mapChipSize * 0.2f);
          dstOffset = new Vector3(0f, mapChipSize * 0.2f);
          break;
        case Dir.NW:
          srcOffset = new Vector3(-mapChipSize * 0.3f, mapChipSize * 0.3f);
          dstOffset = new Vector3(0f, mapChipSize * 0.3f);
          break;
      }

      return Tuple.Create(src + srcOffset, dst + dstOffset);
    }

    IEnumerator FireBreath(CharacterBase enemy, CharacterBase target, MainSystem sys) {
      sys.Play(SoundEffects.EnemyBabyDragonFireBreath);

      yield return Spit(enemy);

      var restoreWalk = new CoroutineWrapper(RestoreWalk(enemy), sys);

      // A quad target, or no target, aims at the tile position of the location; any other hit
      // target aims at its own Position.
      Func<Loc, CharacterBase, Vector3> calcTargetPos = (targetLoc, hitTarget)
        => hitTarget != null
        ? hitTarget.IsQuad ? targetLoc.ToPosition() : hitTarget.Position
        : targetLoc.ToPosition();

      // Range is int.MaxValue. The character hit is whatever this search finds in front, and its
      // DestinationLoc is used as the end point even when nothing is found.
      var findResult = sys.FindFrontCharacter(enemy.Loc, enemy.Dir, int.MaxValue);

      // ファイヤーボールの終点
      var tergetPosition = calcTargetPos(findResult.DestinationLoc, findResult.Target);

      // ファイヤーボール
      var fireball = CreateFireball(enemy.Dir);

      // ファイヤーボールの軌道補正
      var sec = AdjustOrbital(enemy.Position, tergetPosition, enemy.Dir);
      // The clamp is given the adjusted end point and start point, and its result replaces the
      // start.
      var clampToScreen = Utils.ClampInScreen(sec.Item2, sec.Item1);

      // ファイヤーボールの始終点
      var src = clampToScreen;
      // The end point is used as adjusted, without clamping.
      var dst = sec.Item2;

      // ファイヤーボールを放つ
      var duration = Utils.Distance2D(src, dst) / 800f;
      yield return CAction.Lerp(duration, src, dst, pos => fireball.transform.position = pos);

      // ファイヤーボールを消す
      UnityEngine.Object.Destroy(fireball);

      // ヒットする対象があればダメージを与える
      if (findResult.Target != null) {
        // On a miss, the fireball just disappears and no damage is dealt.
        yield return Run(enemy, findResult.Target, sys);
      }

      // Keeps the skill running until the background walk restore has finished.
      while (!restoreWalk.IsFinished) {
        yield return null;
      }
    }

    IEnumerator Run(CharacterBase sender, CharacterBase target, MainSystem sys) {
      // The using block disposes of the hit effect only after the damage coroutine completes.
      using (var effect = SSEffect.GetFire(target)) {
        effect.Play(-1, 0f);
        sys.Play(SoundEffects.EnemyBabyDragonFireHit);
        yield return effect.WaitAnimation(20);

        // Clamped by RandomRangeDamage. DamageFixed then applies the target's fire reduction,
        // because DamageAttributes is Fire.
        var damage = RandomRangeDamage(Value1, Value2, sys.Random);
        yield return DamageFixed(target, damage, sender, sys);
      }
    }

    public override IEnumerator Apply(Enemy sender, CharacterBase target, MainSystem sys) {
      yield return FireBreath(sender, target, sys);
    }
  }
}
