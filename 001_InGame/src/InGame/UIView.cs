/*
 * The in-game status display: binds player and dungeon observables to text, sliders and animators,
 * and blinks the HP and satiety readouts while they sit at or below their alert thresholds. Init
 * adds every subscription to DataContextDisposables, so the bindings are disposed with the view's
 * data context, while StartInternal just sets the fixed label texts. The HP and satiety handlers
 * set two alert flags, and Update reads them each frame to swap colors between white and red every
 * 1.4 seconds. In the tutorial dungeon, item and equipment changes also start or cancel the key
 * pad hint toward the item button.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using WelneLio.UI.Controls;
using BrateVo.DotRike;
using BrateVo.DotRike.UI;
using BrateVo.DotRike.ResourceModel;

namespace InGame
{
	public class UIView : CommonView
	{
		[SerializeField] Text _floorLabelText;
		[SerializeField] Text _floorValueText;
		[SerializeField] Image _boostImage;
        
		[SerializeField] Text _levelLabelText;
		[SerializeField] Text _levelValueText;
        [SerializeField] Slider _expSlider;
        
		[SerializeField] Text _hpLabelText;
        [SerializeField] Text _hpValueText;
        [SerializeField] Slider _hpSlider;

		[SerializeField] Text _goldValueText;
        
        [SerializeField] Text _satietyValueText;

		[SerializeField] CanvasGroup _elapsedTimeGroup;

		[SerializeField] Text _elapsedTimeLabelText;

		[SerializeField] Text _elapsedTimeValueText;

		[SerializeField] Text _crystalCountText;
		[SerializeField] Animator _crystalCountAnimator;

		[SerializeField] Text _itemCountText;
		[SerializeField] Animator _itemCountAnimator;

		[SerializeField] Text _arrowCountText;
		[SerializeField] Animator _arrowCountAnimator;

		[SerializeField] Image _menuIconImage;

		/// <summary>
		/// Written by the HP and satiety handlers in Init and read by Update to decide whether
		/// anything blinks.
		/// </summary>
		bool _isHpAlert;
		bool _isSatietyAlert;
		/// <summary>
		/// Seconds gathered toward the next blink toggle; reset to zero when HP first enters alert,
		/// so the first blink comes a full period later.
		/// </summary>
		float _elapsedTime;
		/// <summary>
		/// Update compares colors to this value by equality, so the readouts must be set to exactly
		/// this red or to white for blinking to alternate.
		/// </summary>
		readonly Color _red = new Color32(255, 101, 101, 255);

		Dungeon _dungeon;

		protected override void StartInternal()
		{
			base.StartInternal();

			_floorLabelText.text = "FLOOR";
			_levelLabelText.text = "Lv";
			_hpLabelText.text = "HP";
			_elapsedTimeLabelText.text = "TIME";
		}

		public void Init(Dungeon dungeon, Player player, bool isReplaying, MainSystem sys)
		{
			_dungeon = dungeon;
			_menuIconImage.SetSprite(AssetBundleAssetLoader.Load<Sprite>(BundlePath.GetMenuIconCharacterImagePath(dungeon.CharacterMaster.ImageId)), false);
			// Captured by the satiety closure to detect drops; starting at 0 means the first
			// reported value never counts as a drop.
			var prevSatiety = 0;
			DataContextDisposables.Add(player.ObserveSatietyDataChanged.Subscribe( satietyData =>
			{
				var satiety = satietyData.Satiety;
				var maxSatiety = satietyData.MaxSatiety;
				_satietyValueText.text = $"{satiety}%";
				// Messages fire only when satiety falls onto exactly 20 or 0; for example, 21 to
				// 20 shows the hunger notice and plays the sound.
				if (prevSatiety > satiety)
				{
					switch (satiety)
					{
						case 20:
							sys.Message(TermDefinition.DungeonPage.NoticeHungry);
							sys.Play(SoundEffects.PlayerHungry);
							break;
						case 0:
							sys.Message(TermDefinition.DungeonPage.WarningHungry);
							break;
					}
				}
				prevSatiety = satiety;
				// Satiety is turned into a percentage of the maximum before it is compared with
				// the threshold; for example, 30 of 150 gives 20.
				var isSatietyAlert = (100f * satiety) / maxSatiety <= sys.DungeonSettingMaster.PlayerSatietyAlertThreshold;
				// On leaving alert, the text is reset to white because Update may have left it
				// red. Entering alert changes nothing here, since Update does the blinking.
				if (_isSatietyAlert && !isSatietyAlert)
				{
					_satietyValueText.color = Color.white;
				}
				_isSatietyAlert = isSatietyAlert;
			} ));

			DataContextDisposables.Add(player.ObserveLevelChanged.Subscribe(level =>
			{
				_levelValueText.text = level.ToString();
			}));

			DataContextDisposables.Add(player.ObserveExpGaugeChanged.Subscribe(expFillAmount =>
			{
				_expSlider.value = expFillAmount;
			}));

			DataContextDisposables.Add(player.ObserveHpDataChanged.Subscribe(hpData =>
			{
				// Multiplying by 1f forces float division; Hp 45 and MaxHp 60 give 0.75.
				_hpSlider.value = 1f * hpData.Hp / hpData.MaxHp;
				_hpValueText.text = $"{hpData.Hp.ToSeparateString()}/{hpData.MaxHp.ToSeparateString()}";
				// The threshold is a percentage, so it is divided by 100; a threshold of 25 alerts
				// at 15/60 = 0.25.
				var isHpAlert = 1f * hpData.Hp / hpData.MaxHp <= sys.DungeonSettingMaster.PlayerHpAlertThreshold / 100f;
				var img = _hpSlider.fillRect.GetComponent<Image>();
				// Colors change only on entering or leaving alert, so repeated alerted updates
				// keep the blink phase.
				if (isHpAlert)
				{
					if (!_isHpAlert)
					{
						img.color = Color.red;
						_hpLabelText.color = _red;
						_hpValueText.color = _red;
						_elapsedTime = 0f;
					}
				}
				else
				{
					if (_isHpAlert)
					{
						img.color = Color.white;
						_hpLabelText.color = Color.white;
						_hpValueText.color = Color.white;
					}
				}
				// At zero HP the texts are forced red, and Update skips HP blinking when the
				// slider is 0, so they stay red.
				if (hpData.Hp == 0)
				{
					_hpLabelText.color = _hpValueText.color = _red;
				}
				_isHpAlert = isHpAlert;
			}));

			DataContextDisposables.Add(player.ObserveItemCountChanged.Subscribe(itemCount =>
			{
				_itemCountText.text = $"{itemCount}/{player.ItemMaxCount}";
				_itemCountAnimator.SetTrigger("Active");

				if (sys.IsTutorialDungeon)
				{
					if (CanEquipped(player))
					{
						sys.KeyPad.StartNavigationItemButton(sys.OptionModel.IsLeftHanded);
					}
					else
					{
						sys.KeyPad.CancelNavigationItemButton();
					}
				}
			}));

			if (sys.IsTutorialDungeon)
			{
				// Equipping can clear the condition without changing the item count, so equipment
				// changes also cancel the hint.
				DataContextDisposables.Add(player.ObserveEquipmentChanged.Subscribe(_ =>
				{
					if (CanEquipped(player)) return;
					sys.KeyPad.CancelNavigationItemButton();
				}));
			}

			DataContextDisposables.Add(player.ObserveCrystalsCountChanged.Subscribe(count =>
			{
				_crystalCountText.text = $"{count}/{player.CrystalMaxCount}";
				_crystalCountAnimator.SetTrigger("Active");
			}));

			// Seeds the display from the equipped arrow's value, or 0 when none is equipped,
			// before subscribing.
			UpdateArrowCount(player.EquippedArrow?.Value ?? 0);
			DataContextDisposables.Add(player.ObserveArrowCountChanged.Subscribe(count =>
			{
				UpdateArrowCount(count);
				_arrowCountAnimator.SetTrigger("Active");
			}));

			DataContextDisposables.Add(player.Gold.Subscribe(gold =>
			{
				_goldValueText.text = gold.ToSeparateString();
			}));

			DataContextDisposables.Add(dungeon.ObserveFloorNumberChanged.Subscribe(floorNumber =>
			{
				_floorValueText.text = floorNumber.ToString();
			}));

			if (player.IsBoosting)
			{
				_boostImage.gameObject.SetActive(true);
			}

			// The timer shows only for time attack runs that are not replays, and it refreshes
			// once per second.
			if (dungeon.IsTimeAttack &&
				!isReplaying)
			{
				_elapsedTimeGroup.gameObject.SetActive(true);
			
				AddIntervalUpdateForDataContext(() =>
				{
					_elapsedTimeValueText.text = sys.ElapsedTime.Value.FormatDigital();
				}, TimeSpan.FromSeconds(1), true);
			}
		}

		/// <summary>
		/// True when the player owns an item of a category whose slot is empty, for example
		/// carrying a shield with no shield equipped.
		/// </summary>
		bool CanEquipped(Player player)
		{
			var hasWeapon = player.Items.Any(x => x.Type == ItemCategoryType.WEAPON);
			var hasShield = player.Items.Any(x => x.Type == ItemCategoryType.SHIELD);
			var hasArrow = player.Items.Any(x => x.Type == ItemCategoryType.ARROW);
			 
			if ((hasWeapon && player.EquippedWeapon == null)
				|| (hasShield && player.EquippedShield == null)
				|| (hasArrow && player.EquippedArrow == null))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Has no effect outside time attack dungeons.
		/// </summary>
		public void ShowElapsedTime(bool enabled)
		{
			if (_dungeon.IsTimeAttack)
				_elapsedTimeGroup.gameObject.SetActive(enabled);
		}

		void UpdateArrowCount(int count)
		{
			// Hides the count's parent object when there are no arrows.
			_arrowCountText.transform.parent.gameObject.SetActive(count > 0);
			_arrowCountText.text = $"x{count}";
		}

		public void Update()
		{
			if (_isHpAlert || _isSatietyAlert)
			{
				_elapsedTime += Time.deltaTime;
				// Subtracting the period instead of resetting keeps the leftover time, so 1.45
				// leaves 0.05.
				if (_elapsedTime >= 1.4f)
				{
					var isHpValueAlert = _isHpAlert && _hpSlider.value > 0;
					if (isHpValueAlert)
					{
						var col = _hpValueText.color;
						_hpLabelText.color = col == _red ? Color.white : _red;
						_hpValueText.color = col == _red ? Color.white : _red;
					}
					if (_isSatietyAlert)
					{
						// When HP is also blinking, satiety copies the HP label color so both
						// flash in step.
						if (isHpValueAlert)
						{
							_satietyValueText.color = _hpLabelText.color;
						}
						else
						{
							var col = _satietyValueText.color;
							_satietyValueText.color = col == _red ? Color.white : _red;
						}
					}
					_elapsedTime -= 1.4f;
				}
			}
		}
	}
}
