/*
 * Renders a sprite character into a raw image and keeps its equipment in step with a bound view
 * model. StartInternal finds the render camera transform and texture. It then calls OnStart, which
 * subscribes to data context and property change events and binds any view model already present.
 * Each binding disposes the previous character, creates a new one at the camera view and starts
 * its initial animation. It then starts equipment coroutines that apply one frame later.
 * HideCharacter is the shared teardown, used both before rebuilding and on destroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GeneratedCommon.Tasks;
using InGame;
using BrateVo.DotRike.UI;
using WelneLio;
using WelneLio.UI.Controls;
using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike
{
  /// <summary>
  /// キャラクター描画公開用
  /// </summary>
  [WelneLio.DataContextType(typeof(RenderCharacterViewModel))]
  public class RenderCharacterView : WelneLio.UI.Controls.CommonView, WelneLio.IDataContextType
  {
    [SerializeField] private RawImage _characterRenderRawImage;

    [SerializeField] private bool _turnEnabled;

    private Transform _spriteStudioView;
    private SSCharacter _character;

    Type WelneLio.IDataContextType.DataContextType
    {
      get
      {
        return typeof(RenderCharacterViewModel);
      }
    }

    public RenderCharacterViewModel ViewModel
    {
      get
      {
        return (RenderCharacterViewModel)this.DataContext;
      }
    }

    private void SetBindingThis(RenderCharacterViewModel value)
    {
      // Disposes any earlier character first, so only one exists per view; this also deactivates
      // the raw image until the delayed step below.
      HideCharacter();
      _character = SSCharacter.Create(CharacterType.HomePlayer, value.CharacterImageId, _spriteStudioView);
      _character.UpdatePosition(_spriteStudioView.position);
      _character.UpdateScale(Vector3.one);

      SetCharacterState(value);
      
      if(_turnEnabled) 
      {
        // The new instance is not kept; it gets the character and the raw image's object, and
        // raycastTarget is turned on so the image can receive pointer input.
        new TurnCharacter(_character, _characterRenderRawImage.gameObject);
        _characterRenderRawImage.raycastTarget = true;
      }
      
      //1キャラ描画が終了するまで前キャラクターが見えないように隠す
      TaskHelper.Delay(0.01f, this).OnSuccess(() =>
      {
        // Reactivates the image only when a texture is assigned; StartInternal sets it from
        // Resources, so a failed load leaves it hidden.
        if(_characterRenderRawImage.texture != null)
        {
          _characterRenderRawImage.gameObject.SetActive(true);
        }
      });
    }

    private void SetEquipedWeapon(ItemMaster value)
    {
      // The coroutine runs on this object and is not awaited; the value is captured now, so a
      // later change starts its own coroutine.
      TaskHelper.StartCoroutine(SetEquipedWeaponIterator(value), this.gameObject).FireAndForget();
    }

    private void SetEquipedShield(ItemMaster value)
    {
      TaskHelper.StartCoroutine(SetEquipedShieldIterator(value), this.gameObject).FireAndForget();
    }

    private void SetEquipedHeadgear(ItemMaster value)
    {
      TaskHelper.StartCoroutine(SetEquipedHeadgearIterator(value), this.gameObject).FireAndForget();
    }
    
    void OnStart()
    {
      this.DataContextChanged.Subscribe(dc => 
      {
        // A null data context leaves the current character as it is.
        if(this.ViewModel == null)                                
        {
          return;
        }

        SetBindingThis(this.ViewModel);
        SetEquipedWeapon(this.ViewModel?.EquipedWeapon);
        SetEquipedShield(this.ViewModel?.EquipedShield);
        SetEquipedHeadgear(this.ViewModel?.EquipedHeadgear);
      });

      this.SourcePropertyChangedEvent.Subscribe(value =>
      {
        switch(value.EventArgs.PropertyName)
        {
          case "EquipedWeapon":
            SetEquipedWeapon(this.ViewModel?.EquipedWeapon);
            break;
          case "EquipedShield":
            SetEquipedShield(this.ViewModel?.EquipedShield);
            break;
          case "EquipedHeadgear":
            SetEquipedHeadgear(this.ViewModel?.EquipedHeadgear);
            break;
          // Changes to these two are not applied here; only a new data context rebuilds the
          // character with them.
          case "CharacterImageId":
            break;
          case "CharacterState":
            break;
        }
      });
      
      //最初から設定されているviewModelはDataContextChangedが発火しないため
      if(this.ViewModel != null)
      {
        SetBindingThis(this.ViewModel);
        SetEquipedWeapon(this.ViewModel?.EquipedWeapon);
        SetEquipedShield(this.ViewModel?.EquipedShield);
        SetEquipedHeadgear(this.ViewModel?.EquipedHeadgear);
      }
    }

    protected override void StartInternal()
    {
      base.StartInternal();

      _spriteStudioView = this.GetDataBagValue<Transform>("SpriteStudioRenderTextureCameraView");
      var texture = Resources.Load<Texture>("RenderTexture/SSCharacter");
      
      _characterRenderRawImage.texture = texture; 

      // OnStart comes last so the camera view and texture are ready before any binding places the
      // character.
      OnStart();
    }

    private void SetCharacterState(RenderCharacterViewModel value)
    {
      // None, and any value not listed, starts no animation.
      switch(value.CharacterState)
      {
        case RenderCharacterViewModel.InitialRenderCharacterState.Joy:
          _character.PlayJoy1();
          break;
        case RenderCharacterViewModel.InitialRenderCharacterState.Die:
          TaskHelper.StartCoroutine(DieIterator(), this.gameObject).FireAndForget();
          break;
        case RenderCharacterViewModel.InitialRenderCharacterState.Move:
          TaskHelper.StartCoroutine(MovePlayerIterator(), this.gameObject).FireAndForget();
          break;
      }
    }

    private IEnumerator SetEquipedWeaponIterator(ItemMaster value)
    {
      //DataContext変更時に2回呼ばれるのを防ぐ
      //1フレーム遅らせる
      yield return null;

      // A null item removes that slot's equipment, so clearing a property in the view model takes
      // it off the character.
      if(value == null)
      {
        _character.RemoveWeapon();
        yield break;
      }
      _character.EquipWeapon(value.ImageId);
    }

    private IEnumerator SetEquipedShieldIterator(ItemMaster value)
    {
      //DataContext変更時に2回呼ばれるのを防ぐ
      //1フレーム遅らせる
      yield return null;

      if(value == null)
      {
        _character.RemoveShield();
        yield break;
      }
      _character.EquipShield(value.ImageId);
    }

    private IEnumerator SetEquipedHeadgearIterator(ItemMaster value)
    {
      //DataContext変更時に2回呼ばれるのを防ぐ
      //1フレーム遅らせる
      yield return null;

      if(value == null)
      {
        _character.RemoveHeadgear();
        yield break;
      }
      _character.EquipHeadgear(value.ImageId);
    }
    
    private IEnumerator MovePlayerIterator()
    {
      // Waits once before the loop; each pass then waits (rnd.Next(3) + 1) * 1000, so 1000, 2000
      // or 3000 in TaskHelper.Delay's units.
      yield return TaskHelper.Delay(3000f, this);

      var rnd = new System.Random();
      var dir = Dir.DIR_DOWN;
      var rot = (rnd.Next(100) < 50);
      int loopCount = 0;

      while(true)
      {
        yield return TaskHelper.Delay((rnd.Next(3) + 1)* 1000 , this);
        // A destroyed Unity object compares equal to null, so the loop stops once the view is
        // gone.
        if(this == null)
        {
          yield break;
        }

        // Pass 10 plays eat and faces down before walking; pass 20 plays sleep and ends without
        // walking, so the routine is finite.
        if(loopCount == 10)
        {
          yield return TaskHelper.StartCoroutine(PlayEatIterator(), this.gameObject);
          dir = Dir.DIR_DOWN;
        }
        else if(loopCount == 20)
        {
            _character.PlaySleep();
            yield break;
        }
        else if(rnd.Next(100) < 20)
        {
          //Attack
          yield return TaskHelper.StartCoroutine(PlayAttackIterator(dir), this.gameObject);
        }
        else
        {
          // Turns one step, with rot giving the sign; for example dir at 3 with rot true makes
          // tmpdir 4.
          var tmpdir = (int)dir;

          //回転 左右50%の見込みだが、40%の確率で逆転させる
          if(rnd.Next(100) < 40)
          {
            rot = !rot;
          }

          tmpdir += (rot ? 1 : -1);

          // Values below 0 map to DIR_RIGHT_UP and above 7 to DIR_UP, keeping the cast within 0 to
          // 7.
          if(tmpdir < 0)
          {
            dir = Dir.DIR_RIGHT_UP;
          }
          else if(tmpdir > 7)
          {
            dir = Dir.DIR_UP;
          }
          else
          {
            dir = (Dir)tmpdir;
          }
        }
        
        if(this == null)
        {
          yield break;
        }

        // Every pass but the sleep one ends here, so after an attack the character walks the same
        // way and after eating it walks down.
        _character.PlayWalk(dir, 1f, false);
        loopCount++;
      }
    }

    private IEnumerator PlayEatIterator()
    {
      _character.PlayEat();

      yield return _character.WaitAnimation();
    }

    private IEnumerator PlayAttackIterator(Dir dir)
    {
      _character.PlayAttack(dir);

      yield return _character.WaitAnimation();
    }
    
    private IEnumerator DieIterator()
    {
      _character.PlayDie0();
      // Polls once per frame until the first die animation stops, then plays the second.
      while (_character.IsAnimarionRunning)
      {
        yield return null;
      }
      _character.PlayDie1();
    }

    protected override void OnDestroyInternal()
    {
      // NOTE キャラ描画したときparentが必要
      // 継承先の呼び出しの関係上、親が消えたタイミングでHideCharactorしている
      HideCharacter();
      base.OnDestroyInternal();
    }

    public void HideCharacter()
    {
      // Does nothing when no character was created.
      if(_character != null)
      {
        _character.Visible = false;
        _character.Dispose();

        _characterRenderRawImage.gameObject.SetActive(false);
      }
    }
  }
}
