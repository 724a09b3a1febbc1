/*
 * Holds what a rendered character needs: an image id and an initial animation state fixed at
 * construction, and three equipment slots that raise change notifications. The equipment values
 * live in one NotifyRecord struct, and each setter passes a ref to its field into SetProperty
 * along with a cached event args object. The view listens for those property names to re-equip the
 * character.
 */
using WelneLio;
using WelneLio.Common;
using WelneLio.ComponentModel;
using UnityEngine;
using UnityEngine.Events;

namespace BrateVo.DotRike
{
  /// <summary>
  /// キャラクター描画用ViewModel
  /// </summary>
  public class RenderCharacterViewModel : DisposeOnDetachingBindableBase
  {
    public enum InitialRenderCharacterState
    {
      None,
      Joy,
      Die,
      Move
    }

    /// <summary>
    /// Only the constructor sets these, so the view reads them when it binds and does not watch
    /// them.
    /// </summary>
    public int CharacterImageId { get; private set; }
    
    public InitialRenderCharacterState CharacterState{ get; private set; } 

    public RenderCharacterViewModel(
      int characterImageId, ItemMaster equipedWeapon, ItemMaster equipedShield, ItemMaster equipedHeadgear, 
      InitialRenderCharacterState state = InitialRenderCharacterState.None)
    {
      CharacterImageId = characterImageId;
      CharacterState = state;
      EquipedWeapon = equipedWeapon;
      EquipedShield = equipedShield;
      EquipedHeadgear = equipedHeadgear;
    }

    /// <summary>
    /// Each assignment goes through its own setter and so through SetProperty separately, one
    /// notification per slot rather than one for all three.
    /// </summary>
    public void UpdateEquipment(ItemMaster equipedWeapon, ItemMaster equipedShield, ItemMaster equipedHeadgear)
    {
      EquipedWeapon = equipedWeapon;
      EquipedShield = equipedShield;
      EquipedHeadgear = equipedHeadgear;
    }

    struct NotifyRecord
    {
      public ItemMaster EquipedWeapon;
      public ItemMaster EquipedShield;
      public ItemMaster EquipedHeadgear;
    }

    /// <summary>
    /// These names must match the strings the view switches on, or equipment changes stop reaching
    /// the character.
    /// </summary>
    private static readonly System.ComponentModel.PropertyChangedEventArgs EquipedWeaponProperty = new System.ComponentModel.PropertyChangedEventArgs("EquipedWeapon");
    private static readonly System.ComponentModel.PropertyChangedEventArgs EquipedShieldProperty = new System.ComponentModel.PropertyChangedEventArgs("EquipedShield");
    private static readonly System.ComponentModel.PropertyChangedEventArgs EquipedHeadgearProperty = new System.ComponentModel.PropertyChangedEventArgs("EquipedHeadgear");

    private NotifyRecord _value;
    public ItemMaster EquipedWeapon
    {
      get { return _value.EquipedWeapon; }
      set { SetProperty(ref _value.EquipedWeapon, value, EquipedWeaponProperty); }
    }
    
    public ItemMaster EquipedShield
    {
      get { return _value.EquipedShield; }
      set { SetProperty(ref _value.EquipedShield, value, EquipedShieldProperty); }
    }
    
    public ItemMaster EquipedHeadgear
    {
      get { return _value.EquipedHeadgear; }
      set { SetProperty(ref _value.EquipedHeadgear, value, EquipedHeadgearProperty); }
    }
  }
}
