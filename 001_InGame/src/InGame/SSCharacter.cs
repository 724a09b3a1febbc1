/*
 * Wraps one SpriteStudio character and a separate shadow object, and turns game actions into
 * animation playback, part visibility, texture swaps and colour overlays. Create builds the prefab
 * path from the character type and image id. The constructor then picks an SSCharacterSetting for
 * that type and image, which later decides where UpdatePosition puts the body and shadow. Most
 * Play methods record an SSCharacterState and start an animation whose index is a base from
 * SSCharacterParam plus an eight-way direction offset; IsWalking, IsAttacking and the wait
 * coroutines read that state. Actions that show, hide or re-texture the weapon record a restore
 * state, and the next PlayWalk undoes it. Coroutines drive colour blends, alpha and temporary
 * helper characters frame by frame.
 */
using System;
using System.Collections;
using System.Reactive.Disposables;
using Library_SpriteStudio;
using WelneLio;
using UnityEngine;
using BrateVo.DotRike;

namespace InGame
{
    /// <summary>
    /// Owns the SpriteStudio root inherited from SpriteStudioObject plus a shadow object and a
    /// status view. The shadow and status view go into _disposables, so Dispose tears them down
    /// together.
    /// </summary>
    public class SSCharacter : SpriteStudioObject
    {
        /// <summary>
        /// Play-count argument to AnimationPlay for walk, sleep, Die1 and Summon1. The one-shot
        /// animations pass 1 instead.
        /// </summary>
        const int Infinity = 0;

        /// <summary>
        /// Tracks which Play method ran last. StopAnimation sets Stop, and Play(string) leaves it
        /// unchanged.
        /// </summary>
        enum SSCharacterState
        {
            None,
            Walk,
            Attack,
            Skill,
            Damage,
            Eat,
            Sleep,
            Shoot,
            Drink,
            Read,
            Wand,
            Throw,
            Die0,
            Die1,
            Joy0,
            Joy1,
            Exit,
            Trip,
            FreezeFalldownLast,
            Kamae,
            Summon0,
            Summon1,
            Stop,
            SlashAttack,
            Scratch,
            Yawn,
        };

        /// <summary>
        /// Holds the per-prefab base animation indices, read from Root in the constructor.
        /// GetDirectionNo adds a direction offset to them.
        /// </summary>
        SSCharacterParam _param;

        /// <summary>
        /// Written by every Play method except Play(string). PlayWalk compares it with Walk to
        /// decide whether to continue the current walk cycle or start a new one.
        /// </summary>
        SSCharacterState _state;
        /// <summary>
        /// Last walking direction. PlayWalk compares it, together with _walkingSpeed, to skip a
        /// redundant restart.
        /// </summary>
        Dir _dir;

        CharacterStatusView _statusView;

        CharacterType _characterType;

        int _imageId;

        bool IsPlayer => _characterType == CharacterType.Player;

        public bool IsEnemy => _characterType == CharacterType.Enemy;

        public bool IsNpc => _characterType == CharacterType.Npc;

        /// <summary>
        /// Whether a weapon is equipped. RestoreEquipmentWeapon uses it to set weapon and effect
        /// visibility back after eat, drink, read, shoot, throw, wand or a crystal effect changed
        /// them.
        /// </summary>
        bool _isEquipWeapon;
        /// <summary>
        /// Kept so that RestoreEquipmentWeapon can reload the sword texture after PlayWand has
        /// overwritten texture slot 5 with the rod.
        /// </summary>
        int _equipWeaponImageId;
        /// <summary>
        /// Set by the actions that change weapon visibility or texture, and reset to None only by
        /// RestoreEquipmentWeapon. Visible restores visibility only; VisibleAndImage also reloads
        /// the sword texture.
        /// </summary>
        SSPlayerEquipmentWeaponRestoreState _equipmentWeaponRestoreState;

        /// <summary>
        /// Separate shadow object, parented to the same transform as the character. Its position is
        /// set independently of Root by UpdatePosition, SyncShadowPosition and PlaySleep.
        /// </summary>
        GameObject _shadow;
        Script_SpriteStudio_Root _shadowRoot;

        /// <summary>
        /// Horizontal shadow shift. CorrectionShadowOffsetX sets it, UpdatePosition applies it, and
        /// PlaySleep clears it.
        /// </summary>
        float _customShadowOffsetX;

        /// <summary>
        /// Starts at 1 so that the constructor's PlayWalk(_dir, 1) records a matching speed. A
        /// later PlayWalk with the same direction and speed 1 then returns early.
        /// </summary>
        float _walkingSpeed = 1f;

        /// <summary>
        /// Collects the status view and the shadow-destroy action, released once in Dispose.
        /// </summary>
        CompositeDisposable _disposables = new CompositeDisposable();

        public float PositionZ => Root.transform.position.z;

        /// <summary>
        /// Backing flag for Visible. It starts true in the constructor, so the first assignment of
        /// false is what deactivates the objects.
        /// </summary>
        bool _visible;

        public override bool Visible
        {
            // The setter acts only on a change. It switches the root and the shadow together, so
            // they never get out of step through this property.
            set
            {
                if (_visible != value)
                {
                    Root.gameObject.SetActive(value);
                    _shadow.gameObject.SetActive(value);
                    _visible = value;
                }
            }

            get => _visible;
        }

        public Vector3 Position => Root.transform.position;

        /// <summary>
        /// Returns null instead of throwing once Root is gone, for example after disposal.
        /// </summary>
        public Vector3? PositionIfPresent => Root == null ? null as Vector3? : Position;

        public GameObject GetGameObject()
        {
            return GameObject;
        }

        public int FrameNoNow => Root.FrameNoNow;

        /// <summary>
        /// Reports false while the character is hidden, even if the animation is still playing.
        /// WaitAnimation and WaitAttackAnimation therefore end as soon as the character is hidden.
        /// </summary>
        public bool IsAnimarionRunning => Visible && Root.AnimationCheckPlay();

        // 武器・盾など混合を利用したいパーツを格納するパーツID
        readonly int _weaponId;
        /// <summary>
        /// All four part ids are looked up by name once in the constructor and passed to
        /// HideSetForce to show or hide those parts.
        /// </summary>
        readonly int _shieldId;
        readonly int _headgearId;
        readonly int _effectId;

        SSCharacterSetting _setting;

        /// <summary>
        /// Last fuse mode sent to the child animation. ChangeBlastMode writes it only after the
        /// child object is found.
        /// </summary>
        BlastMode _blastMode;

        Vector3 ShadowScale
        {
            get { return _shadow.transform.localScale; }
            set { _shadow.transform.localScale = value; }
        }

        /// <summary>
        /// True for enemies whose image id is 15 or 34. These are the two ids whose child paths
        /// ChangeBlastMode searches for.
        /// </summary>
        bool IsBomberSeries => _characterType == CharacterType.Enemy && (_imageId == 15 || _imageId == 34);

        /// <summary>
        /// Fallback for enemy image ids with no entry of their own. The values match the Player
        /// case.
        /// </summary>
        SSCharacterSetting GetCharacterSettingDefault()
        {
            // Shifts the shadow up by a quarter of the map chip size; for example, a chip size of
            // 64 gives an offset of (0, 16).
            var halfMapChipPosition = new Vector3(0f, Config.ActualMapChipSize / 4f);
            return new SSCharacterSetting(
                shadowScale: 1f,
                shadowPositionOffset: halfMapChipPosition,
                isQuad: false,
                statusPositionOffset: null,
                shadowZ: 0.9999f
            );
        }

        /// <summary>
        /// Two switches. The first handles the home, player and NPC types and returns in each case.
        /// Enemy, and any value not listed, falls through to the second switch, keyed only on
        /// imageId, and unmatched ids get the default.
        /// </summary>
        SSCharacterSetting GetCharacterSetting(CharacterType characterType, int imageId)
        {
            var halfMapChipPosition = new Vector3(0f, Config.ActualMapChipSize / 4f);
            switch (characterType)
            {
                // Home types use fixed world offsets rather than the map-chip-based ones, and a
                // shadow z of 10000 instead of 0.9999.
                case CharacterType.HomePlayer:
                    return new SSCharacterSetting(
                        shadowScale: 1f,
                        shadowPositionOffset: new Vector3(0f, 0.25f),
                        isQuad: false,
                        statusPositionOffset: null,
                        shadowZ: 10000f);

                case CharacterType.Player:
                    return new SSCharacterSetting(
                        shadowScale: 1f,
                        shadowPositionOffset: halfMapChipPosition,
                        isQuad: false,
                        statusPositionOffset: null,
                        shadowZ: 0.9999f);

                case CharacterType.HomeNpc:
                case CharacterType.Npc:
                {
                    // Home NPCs use a fixed 0.25 offset. Field NPCs use the quarter-chip offset,
                    // and every NPC branch below builds on this value.
                    var holePosition = characterType == CharacterType.HomeNpc
                        ? new Vector3(0f, 0.25f)
                        : halfMapChipPosition;

                    // Each NPC image id not listed here reaches the return after this switch,
                    // which uses the same values as the two fairies.
                    switch ((NpcImageId) imageId)
                    {
                        case NpcImageId.FairyRed:
                        case NpcImageId.FairyBlue:
                            return new SSCharacterSetting(
                                shadowScale: 0.68f,
                                shadowPositionOffset: holePosition,
                                isQuad: false,
                                statusPositionOffset: new Vector3(0f, Utils.Dot2Size(5)),
                                shadowZ: 0.9999f);

                        case NpcImageId.FairyQueen:
                            return new SSCharacterSetting(
                                shadowScale: 1f,
                                shadowPositionOffset: holePosition + new Vector3(0f, Utils.Dot2Size(5)),
                                isQuad: false,
                                statusPositionOffset: holePosition,
                                shadowZ: 0.9999f);

                        case NpcImageId.Witch:
                            return new SSCharacterSetting(
                                shadowScale: 1f,
                                shadowPositionOffset: holePosition,
                                isQuad: false,
                                statusPositionOffset: null,
                                shadowZ: 0.9999f);

                        // Unlike the other status offsets, this one is a raw -8 rather than a
                        // Dot2Size value.
                        case NpcImageId.Cat:
                            return new SSCharacterSetting(
                                shadowScale: 0.8f,
                                shadowPositionOffset: holePosition,
                                isQuad: false,
                                statusPositionOffset: new Vector3(0f, -8f),
                                shadowZ: 10000f);
                    }

                    return new SSCharacterSetting(
                        shadowScale: 0.68f,
                        shadowPositionOffset: holePosition,
                        isQuad: false,
                        statusPositionOffset: new Vector3(0f, Utils.Dot2Size(5)),
                        shadowZ: 0.9999f);
                }

                case CharacterType.HomeEnemy:
                    return new SSCharacterSetting(
                        shadowScale: 1f,
                        shadowPositionOffset: new Vector3(0f, 0f),
                        isQuad: false,
                        statusPositionOffset: new Vector3(0f, 0f),
                        shadowZ: 10000f);
            }

            // Entries with isQuad true make UpdatePosition shift the body and shadow by half a map
            // chip right and down.
            switch (imageId)
            {
                case 18: // hollow_ghost
                    return new SSCharacterSetting(
                        shadowScale: 1.45f,
                        shadowPositionOffset: new Vector3(0f, Utils.Dot2Size(10)),
                        isQuad: true,
                        statusPositionOffset: new Vector3(0f, Utils.Dot2Size(8)),
                        shadowZ: 0.9999f);

                case 19: // hell_circus
                    return new SSCharacterSetting(
                        shadowScale: 2.5f,
                        shadowPositionOffset: new Vector3(0f, Utils.Dot2Size(10)),
                        isQuad: true,
                        statusPositionOffset: new Vector3(0f, Utils.Dot2Size(22)),
                        shadowZ: 0.9999f);

                case 26: // black_tortoise
                case 69: // doubutsu_07
                case 71: // doubutsu_09
                    return new SSCharacterSetting(
                        shadowScale: 2f,
                        shadowPositionOffset: new Vector3(0f, Utils.Dot2Size(8)),
                        isQuad: true,
                        statusPositionOffset: new Vector3(0f, Utils.Dot2Size(21)),
                        shadowZ: 0.9999f);

                case 40: // slime
                    return new SSCharacterSetting(
                        shadowScale: 1.45f,
                        shadowPositionOffset: halfMapChipPosition,
                        isQuad: false,
                        statusPositionOffset: new Vector3(0f, Utils.Dot2Size(18)),
                        shadowZ: 0.9999f);

                case 58: // miss_clover
                        return new SSCharacterSetting(
                        shadowScale: 1.4f,
                        shadowPositionOffset: halfMapChipPosition,
                        isQuad: true,
                        statusPositionOffset: new Vector3(0f, Utils.Dot2Size(11)),
                        shadowZ: 0.9999f);
            }

            return GetCharacterSettingDefault();
        }

        /// <summary>
        /// Order matters here. _setting is needed for the shadow scale. _param and the part ids
        /// must exist before PlayWalk runs. SetAlpha reads _shadowRoot, so the ghost case has to
        /// come after the shadow is built.
        /// </summary>
        SSCharacter(GameObject gameObject, CharacterType characterType, int imageId, Transform parent)
            : base(gameObject)
        {
            _characterType = characterType;

            _imageId = imageId;

            _setting = GetCharacterSetting(characterType, imageId);

            // With _state None, the PlayWalk below takes the fresh-start branch and begins the
            // south walk at frame 0.
            _state = SSCharacterState.None;
            _visible = true;
            _dir = Dir.S;

            // Starts true, so RestoreEquipmentWeapon shows the weapon unless RemoveWeapon has been
            // called.
            _isEquipWeapon = true;

            _statusView = new CharacterStatusView(gameObject);
            _disposables.Add(_statusView);

            _param = new SSCharacterParam(Root);

            _weaponId = Root.IDGetParts("weapon");
            _shieldId = Root.IDGetParts("shield");
            _headgearId = Root.IDGetParts("headgear");
            _effectId = Root.IDGetParts("effect");

            // Runs before _shadow exists. This is possible because PlayWalk, through
            // CorrectionShadowOffsetX, only writes _customShadowOffsetX and never touches the
            // shadow object.
            PlayWalk(_dir, 1);

            // 影生成
            _shadow = UnityUtils.Create(BundlePath.GetMapobjCharShadow());
            // Registered right after creation, so Dispose destroys the shadow even though it lives
            // under the parent rather than under the character.
            _disposables.Add(Disposable.Create(() => { UnityEngine.Object.Destroy(_shadow); }));

            _shadow.transform.SetParent(parent);
            // The shadow scale is the global SpriteStudio scale times the per-character factor.
            // UpdateScale later overwrites it without that factor.
            _shadow.transform.localScale = Utils.GetSpriteStudioScale() * _setting.ShadowScale;

            _shadowRoot = Library_SpriteStudio.Utility.Parts.RootGetChild(_shadow);

            // Ghost image ids 42 and 43 start fully transparent, both body and shadow, unless they
            // are home enemies.
            if (characterType != CharacterType.HomeEnemy)
                switch (imageId)
                {
                    case 42: // ghost_lv01
                    case 43: // ghost_lv02
                        SetAlpha(0);
                        break;
                }
        }

        /// <summary>
        /// Builds the prefab path from the type and id, creates the GameObject under the parent,
        /// and passes the same parent on for the shadow.
        /// </summary>
        public static SSCharacter Create(CharacterType characterType, int imageId, Transform parent = null)
        {
            // CharacterType, imageId から SpriteStudio のプレハブ名を作る
            Func<CharacterType, int, string> createPrefabPath = (type, id) =>
            {
                switch (type)
                {
                    case CharacterType.Player:
                    case CharacterType.HomePlayer:
                        return BundlePath.GetPlayerCharacter(id);
                    case CharacterType.Enemy:
                    case CharacterType.HomeEnemy:
                        return BundlePath.GetEnemyCharacter(id);
                    case CharacterType.Npc:
                    case CharacterType.HomeNpc:
                        return BundlePath.GetNpcCharacter(id);
                    default:
                        // Any CharacterType other than the six listed throws before any object is
                        // created.
                        throw new ArgumentException();
                }
            };

            // With no parent given, both the character and its shadow are placed under
            // Global.SpriteStudioView.
            if (parent == null) parent = Global.SpriteStudioView;

            return new SSCharacter(Utils.CreateSpriteStudioGameObject(parent, createPrefabPath(characterType, imageId)), characterType, imageId, parent);
        }

        public override void Dispose()
        {
            // The guard makes repeated Dispose calls harmless. _disposables is released only on
            // the first call.
            if (IsDisposed) return;

            _disposables.Dispose();

            base.Dispose();
        }

        /// <summary>
        /// Hides the weapon part and marks it as Visible, so the next PlayWalk sets weapon and
        /// effect visibility back to match _isEquipWeapon.
        /// </summary>
        public void HideWeapon()
        {
            Root.HideSetForce(_weaponId, true);
            _equipmentWeaponRestoreState = SSPlayerEquipmentWeaponRestoreState.Visible;
        }

        public void ShowShadow()
        {
            _shadow.SetActive(true);
        }

        public void HideShadow()
        {
            _shadow.SetActive(false);
        }

        /// <summary>
        /// Weapon textures live in material table slot 5, which PlayWand also overwrites with the
        /// rod texture. The D2 format pads the id, so an id of 3 loads sword_03.
        /// </summary>
        void ChangeEquipWeaponTexture(int imageId)
        {
            var texture = AssetBundleAssetLoader.Load<Texture2D>($"Images/SpriteStudio/Equipment/sword_{imageId:D2}");
            // A missing texture returns quietly and leaves the previous texture in slot 5, while
            // the part is still unhidden by the caller.
            if (texture == null)
            {
                return;
            }

            Assert.IsNotNull(texture);
            Assert.IsTrue(Root.TextureChangeTableMaterial(5, texture));
        }
        
        /// <summary>
        /// Applies one opacity to the body and the shadow together. This is how the ghosts and the
        /// fade helpers hide the shadow along with the body.
        /// </summary>
        public void SetAlpha(float a)
        {
            Root.RateOpacity = a;
            _shadowRoot.RateOpacity = a;
        }

        /// <summary>
        /// Moves only the shadow, using the setting's offset and z. Unlike UpdatePosition, it adds
        /// neither the quad shift nor _customShadowOffsetX.
        /// </summary>
        public void SyncShadowPosition(Vector3 position)
        {
            _shadow.transform.position = Utils.SubstituteZ(position + _setting.ShadowPositionOffset, _setting.ShadowZ);
        }

        public void Equip(ItemMaster equipmentItemMaster)
        {
            // Only weapon, shield and headgear items change anything; other categories fall
            // through and are ignored.
            switch (equipmentItemMaster.Type)
            {
                case ItemCategoryType.Weapon:
                    EquipWeapon(equipmentItemMaster.ImageId);
                    break;

                case ItemCategoryType.Shield:
                    EquipShield(equipmentItemMaster.ImageId);
                    break;
                
                case ItemCategoryType.Headgear:
                    EquipHeadgear(equipmentItemMaster.ImageId);
                    break;
            }
        }

        /// <summary>
        /// Sets the texture first, then unhides the weapon and its effect part. It records the
        /// image id so that a later wand restore can reload the sword texture.
        /// </summary>
        public void EquipWeapon(int imageId)
        {
            ChangeEquipWeaponTexture(imageId);
            _equipWeaponImageId = imageId;
            Root.HideSetForce(_weaponId, false);
            Root.HideSetForce(_effectId, false);
            _isEquipWeapon = true;
        }

        /// <summary>
        /// Hides the effect part along with the weapon. Because _isEquipWeapon becomes false, later
        /// restores keep both hidden.
        /// </summary>
        public void RemoveWeapon()
        {
            Root.HideSetForce(_weaponId, true);
            Root.HideSetForce(_effectId, true);
            _isEquipWeapon = false;
        }

        /// <summary>
        /// Shield textures use table slot 4 and headgear slot 2. Each returns quietly on a missing
        /// texture, just as the weapon version does.
        /// </summary>
        void ChangeEquipShieldTexture(int imageId)
        {
            var texture = AssetBundleAssetLoader.Load<Texture2D>($"Images/SpriteStudio/Equipment/shield_{imageId:D2}");
            if (texture == null)
            {
                return;
            }

            Assert.IsNotNull(texture);
            Assert.IsTrue(Root.TextureChangeTableMaterial(4, texture));
        }

        void ChangeEquipHeadgearTexture(int imageId)
        {
            var texture = AssetBundleAssetLoader.Load<Texture2D>($"Images/SpriteStudio/Equipment/headgear_{imageId:D2}");
            if (texture == null)
            {
                return;
            }

            Assert.IsNotNull(texture);
            Assert.IsTrue(Root.TextureChangeTableMaterial(2, texture));
        }

        public void EquipShield(int imageId)
        {
            ChangeEquipShieldTexture(imageId);
            Root.HideSetForce(_shieldId, false);
        }

        public void RemoveShield()
        {
            Root.HideSetForce(_shieldId, true);
        }

        public void EquipHeadgear(int imageId)
        {
            ChangeEquipHeadgearTexture(imageId);
            Root.HideSetForce(_headgearId, false);
        }

        public void RemoveHeadgear()
        {
            Root.HideSetForce(_headgearId, true);
        }

        /// <summary>
        /// Returns early once Root is null. Otherwise it places the body at the position plus
        /// StandPositionOffset. The shadow goes to the position plus ShadowPositionOffset, with z
        /// replaced by ShadowZ and x shifted by _customShadowOffsetX.
        /// </summary>
        public void UpdatePosition(Vector3 pos)
        {
            if (Root == null) return;

            var dotPos = _setting.IsQuad
                // Dotリズムでは 2x2 の正方形の中に四角形が埋まっている状態で座標が定義されているので、
                // その座標定義に合わせてキャラの座標を修正
                ? pos + new Vector3(Config.ActualMapChipSize / 2f, - Config.ActualMapChipSize / 2f)
                : pos;

            // dotPos already includes the quad shift, so body and shadow move together for quad
            // characters.
            Root.transform.position = dotPos + _setting.StandPositionOffset;
            var shadowPosition = Utils.SubstituteZ(dotPos + _setting.ShadowPositionOffset, _setting.ShadowZ);
            // The extra X is added after the z substitution. It comes from
            // CorrectionShadowOffsetX, or is 0 after PlaySleep.
            shadowPosition.x += _customShadowOffsetX;
            _shadow.transform.position = shadowPosition;
        }

        /// <summary>
        /// Scales the GameObject and the shadow alike, without the per-character ShadowScale factor
        /// applied in the constructor.
        /// </summary>
        public void UpdateScale(Vector3 scale)
        {
            GameObject.transform.localScale = scale;
            _shadow.transform.localScale = scale;
        }

        /// <summary>
        /// The depth value falls by 100 delta units per row and rises by one per column, with 1 at
        /// row 0, col 0. With a delta of 0.00008, row 2, col 3 gives 1 - (0.016 - 0.00024) =
        /// 0.98424.
        /// </summary>
        public static float CalcZ(Loc loc)
        {
            var zUnit = GetDeltaZ();
            var halfRowZUnit = zUnit * 100;
            return 1f - (halfRowZUnit * loc.Row - zUnit * loc.Col);
        }

        /// <summary>
        /// (1 - 0.2) / 100 / 100 = 0.00008. This one unit drives CalcZ and GetThresholdZ.
        /// </summary>
        public static float GetDeltaZ()
        {
            var amountOfMovement = 0.2f;
            var result = ((1f - amountOfMovement)) / 100f / 100f;
            return result;
        }

        /// <summary>
        /// Two delta units, 0.00016.
        /// </summary>
        public static float GetThresholdZ()
        {
            return GetDeltaZ() * 2f;
        }

        /// <summary>
        /// When moving to a higher row, it uses the destination's z minus the threshold. When
        /// moving to a lower row, it uses the source's z minus the threshold. On the same row it
        /// keeps the source z. In every case the z values come from Loc.ToPosition.
        /// </summary>
        public static float GetMovingPositionZ(Loc src, Loc dst)
        {
            if (src.Row < dst.Row)
            {
                return dst.ToPosition().z - GetThresholdZ();
            }
            if (src.Row > dst.Row)
            {
                return src.ToPosition().z - GetThresholdZ();
            }
            return src.ToPosition().z;
        }

        /// <summary>
        /// Adds an offset to the south animation index, in the order S, SE, E, NE, N, NW, W, SW.
        /// Dir.S and any unlisted value add 0. For example, a walk base of 8 facing E gives 10.
        /// </summary>
        int GetDirectionNo(Dir dir, int south)
        {
            // A base index of -1 means the prefab has no such animation, so the call throws
            // instead of playing an index offset from -1.
            if (south == -1) throw new ArgumentException("アニメーションが定義されていません");

            var directionNo = south;
            switch (dir)
            {
                case Dir.SE:
                    directionNo += 1;
                    break;

                case Dir.E:
                    directionNo += 2;
                    break;

                case Dir.NE:
                    directionNo += 3;
                    break;

                case Dir.N:
                    directionNo += 4;
                    break;

                case Dir.NW:
                    directionNo += 5;
                    break;

                case Dir.W:
                    directionNo += 6;
                    break;

                case Dir.SW:
                    directionNo += 7;
                    break;
            }

            return directionNo;
        }

        /// <summary>
        /// Setting Stop means IsWalking is false afterwards. The next PlayWalk therefore restarts
        /// the walk from frame 0.
        /// </summary>
        public void StopAnimation()
        {
            _state = SSCharacterState.Stop;
            Root.AnimationStop();
        }

        /// <summary>
        /// Ends when the animation stops, when the character is hidden, when the frame count is
        /// reached (-1 means no frame limit), or after more than 5 seconds of deltaTime, whichever
        /// comes first.
        /// </summary>
        public IEnumerator WaitAnimation(int frameCount = -1)
        {
            var elapsedTime = 0f;

            while (IsAnimarionRunning)
            {
                if (frameCount != -1 && FrameNoNow >= frameCount) break;

                elapsedTime += Time.deltaTime;
                if (elapsedTime > 5f) break;

                yield return null;
            }
        }

        /// <summary>
        /// Waits only for a plain Attack. SlashAttack, Skill and the other states return at once.
        /// The loop also ends as soon as another Play method changes _state.
        /// </summary>
        public IEnumerator WaitAttackAnimation()
        {
            if (_state != SSCharacterState.Attack) yield break;

            while (IsAnimarionRunning && _state == SSCharacterState.Attack)
            {
                yield return null;
            }
        }

        /// <summary>
        /// The value set here takes effect on the next UpdatePosition, not immediately.
        /// </summary>
        void CorrectionShadowOffsetX(Dir dir)
        {
            switch (_imageId)
            {
                // 重心が偏ってるモンスターの影の補正
                case 37:
                case 38:
                case 39:
                case 44:
                    // For image ids 37, 38, 39 and 44, facing W moves the shadow 3 dots right
                    // (positive x) and facing E moves it 3 dots left. Every other direction, and
                    // every other id, resets the shift to 0.
                    if (dir == Dir.W)
                        _customShadowOffsetX = Utils.Dot2Size(3);
                    else if (dir == Dir.E)
                        _customShadowOffsetX = -Utils.Dot2Size(3);
                    else
                        _customShadowOffsetX = 0;
                    break;
                default:
                    _customShadowOffsetX = 0;
                    break;
            }
        }

        public void ActivateStatusIcon() => _statusView.Activate();

        public void DeactivateStatusIcon() => _statusView.Deactivate();

        /// <summary>
        /// Restores any temporary weapon change first, unless dontRestoreEquipment is set. It then
        /// continues or starts the looping walk, and records the direction and speed.
        /// </summary>
        public void PlayWalk(Dir dir, float speed, bool dontRestoreEquipment = false)
        {
            if (_equipmentWeaponRestoreState != SSPlayerEquipmentWeaponRestoreState.None && dontRestoreEquipment == false)
            {
                RestoreEquipmentWeapon();
            }

            // Already walking: restart at the current frame, so a change of direction or speed
            // keeps the walk cycle's phase instead of jumping back to frame 0.
            if (_state == SSCharacterState.Walk)
            {
                // Speed is compared with exact float equality, so any change in speed counts as a
                // new state.
                if (_dir == dir && _walkingSpeed == speed) return; // すでに同じ状態だった場合は、何もしない

                // 方向が変わるときは、アニメを開始しなおす
                _dir = dir;

                var directionNo = GetDirectionNo(dir, _param.Walk);
                var frameOffset = Root.FrameNoNow;
                Assert.IsTrue(Root.AnimationPlay(directionNo, Infinity, frameOffset, speed, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE));

                CorrectionShadowOffsetX(dir);
            }
            else
            {
                // Coming from any other state, including Stop and None, the walk starts at frame
                // 0.
                _dir = dir;

                var directionNo = GetDirectionNo(dir, _param.Walk);
                Assert.IsTrue(Root.AnimationPlay(directionNo, Infinity, 0, speed, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE));

                CorrectionShadowOffsetX(dir);
            }

            _state = SSCharacterState.Walk;

            _walkingSpeed = speed;
        }

        /// <summary>
        /// Stepping is the walk animation at double speed. It goes through the same early return
        /// and the same equipment restore.
        /// </summary>
        public void PlayStepping(Dir dir)
        {
            PlayWalk(dir, 2);
        }

        /// <summary>
        /// Wand, Throw and Shoot are not counted here, even though they play the attack-based
        /// animations.
        /// </summary>
        public bool IsAttacking => (_state == SSCharacterState.Attack
                                    || _state == SSCharacterState.SlashAttack
                                    || _state == SSCharacterState.Skill);
        public bool IsWalking => _state == SSCharacterState.Walk;

        /// <summary>
        /// This is the only one-shot directional play that also updates the shadow offset for the
        /// direction. Slash, skill, damage and kamae keep the shift from the previous direction.
        /// </summary>
        public void PlayAttack(Dir dir)
        {
            _state = SSCharacterState.Attack;

            var directionNo = GetDirectionNo(dir, _param.Attack);
            Assert.IsTrue(Root.AnimationPlay(directionNo, 1, 0, 1, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE));

            CorrectionShadowOffsetX(dir);
        }

        public void PlaySlashAttack(Dir dir)
        {
            _state = SSCharacterState.SlashAttack;

            var directionNo = GetDirectionNo(dir, _param.SlashAttack);
            Assert.IsTrue(Root.AnimationPlay(directionNo, 1, 0, 1, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE));
        }

        public void PlaySkill(Dir dir)
        {
            _state = SSCharacterState.Skill;

            var directionNo = GetDirectionNo(dir, _param.Skill);
            Assert.IsTrue(Root.AnimationPlay(directionNo, 1, 0, 1, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE));
        }

        public void PlayDamage(Dir dir)
        {
            _state = SSCharacterState.Damage;

            var directionNo = GetDirectionNo(dir, _param.Damage);
            Assert.IsTrue(Root.AnimationPlay(directionNo, 1, 0, 1, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE));
        }

        public void PlayEat()
        {
            // An unequipped character still shows the weapon part for eating. Marking Visible
            // makes the next PlayWalk hide it again. Drink, read and shoot do the same.
            if (_isEquipWeapon == false)
            {
                Root.HideSetForce(_weaponId, false);
                _equipmentWeaponRestoreState = SSPlayerEquipmentWeaponRestoreState.Visible;
            }

            _state = SSCharacterState.Eat;
            Assert.IsTrue(Root.AnimationPlay(_param.Eat, 1, 0, 1, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE));
        }

        public void PlayDrink()
        {
            if (_isEquipWeapon == false)
            {
                Root.HideSetForce(_weaponId, false);
                _equipmentWeaponRestoreState = SSPlayerEquipmentWeaponRestoreState.Visible;
            }
            
            _state = SSCharacterState.Drink;
            Assert.IsTrue(Root.AnimationPlay(_param.Drink, 1, 0, 1, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE));
        }

        public void PlayRead()
        {
            if (_isEquipWeapon == false)
            {
                Root.HideSetForce(_weaponId, false);
                _equipmentWeaponRestoreState = SSPlayerEquipmentWeaponRestoreState.Visible;
            }
            
            _state = SSCharacterState.Read;
            Assert.IsTrue(Root.AnimationPlay(_param.Read, 1, 0, 1, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE));
        }

        /// <summary>
        /// The rod texture replaces the sword in slot 5 and the weapon and effect parts are shown.
        /// It plays the Attack animation set, and VisibleAndImage makes the next PlayWalk reload
        /// the sword texture.
        /// </summary>
        public void PlayWand(Dir dir)
        {
            _equipmentWeaponRestoreState = SSPlayerEquipmentWeaponRestoreState.VisibleAndImage;
            var texture = AssetBundleAssetLoader.Load<Texture2D>($"Images/SpriteStudio/Equipment/rod_{1:D2}");
            Assert.IsNotNull(texture);
            Assert.IsTrue(Root.TextureChangeTableMaterial(5, texture));
            Root.HideSetForce(_weaponId, false);
            Root.HideSetForce(_effectId, false);

            _state = SSCharacterState.Wand;

            // Wand has no animation index of its own and reuses the Attack base.
            var directionNo = GetDirectionNo(dir, _param.Attack);
            Assert.IsTrue(Root.AnimationPlay(directionNo, 1, 0, 1, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE));
        }

        public void PlayThrow(Dir dir)
        {
            // Throwing hides an equipped weapon and its effect, and the next PlayWalk shows them
            // again. When no weapon is equipped, the restore state is left unchanged.
            if (_isEquipWeapon == true)
            {
                Root.HideSetForce(_weaponId, true);
                Root.HideSetForce(_effectId, true);
                _equipmentWeaponRestoreState = SSPlayerEquipmentWeaponRestoreState.Visible;
            }
            
            _state = SSCharacterState.Throw;

            // Throw also reuses the Attack base index.
            var directionNo = GetDirectionNo(dir, _param.Attack);
            Assert.IsTrue(Root.AnimationPlay(directionNo, 1, 0, 1, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE));
        }

        /// <summary>
        /// Plays the sleep animation in a loop. It takes the custom X shift off the shadow at once,
        /// instead of waiting for the next UpdatePosition. Example: with a shift of +3 dots, the
        /// shadow moves back 3 dots and the field becomes 0.
        /// </summary>
        public void PlaySleep()
        {
            _state = SSCharacterState.Sleep;
            Assert.IsTrue(Root.AnimationPlay(_param.Sleep, Infinity, 0, 1, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE));

            var prevCustomShadowOffsetX = _customShadowOffsetX;
            _customShadowOffsetX = 0;
            var pos = _shadow.transform.position;
            pos.x -= prevCustomShadowOffsetX;
            _shadow.transform.position = pos;
        }

        /// <summary>
        /// Same sleep animation, but played once and without touching the shadow shift.
        /// </summary>
        public void PlaySleepJustOnce()
        {
            _state = SSCharacterState.Sleep;
            Assert.IsTrue(Root.AnimationPlay(_param.Sleep, 1, 0, 1, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE));
        }

        public void PlayDie0()
        {
            _state = SSCharacterState.Die0;
            Assert.IsTrue(Root.AnimationPlay(_param.Die0, 1, 0, 1, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE));
        }

        /// <summary>
        /// Die1 and Summon1 use the Infinity play count, while Die0 and Summon0 pass 1.
        /// </summary>
        public void PlayDie1()
        {
            _state = SSCharacterState.Die1;
            Assert.IsTrue(Root.AnimationPlay(_param.Die1, Infinity, 0, 1, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE));
        }

        public void PlaySummon0()
        {
            _state = SSCharacterState.Summon0;
            Assert.IsTrue(Root.AnimationPlay(_param.Summon0, 1, 0, 1, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE));
        }

        public void PlaySummon1()
        {
            _state = SSCharacterState.Summon1;
            Assert.IsTrue(Root.AnimationPlay(_param.Summon1, Infinity, 0, 1, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE));
        }

        public void PlayJoy0()
        {
            _state = SSCharacterState.Joy0;
            Assert.IsTrue(Root.AnimationPlay(_param.Joy0, 1, 0, 1, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE));
        }

        public void PlayJoy1()
        {
            _state = SSCharacterState.Joy1;
            Assert.IsTrue(Root.AnimationPlay(_param.Joy1, 1, 0, 1, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE));
        }

        /// <summary>
        /// Hides the shadow by default. Only ShowShadow brings it back.
        /// </summary>
        public void PlayExit(bool isHideShadow = true)
        {
            _state = SSCharacterState.Exit;
            Assert.IsTrue(Root.AnimationPlay(_param.Exit, 1, 0, 1, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE));

            if(isHideShadow) HideShadow();
        }

        public void PlayTrip()
        {
            _state = SSCharacterState.Trip;
            Assert.IsTrue(Root.AnimationPlay(_param.Trip, 1, 0, 1, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE));
        }

        public void PlayKamae(Dir dir)
        {
            _state = SSCharacterState.Kamae;
            var directionNo = GetDirectionNo(dir, _param.Kamae);
            Assert.IsTrue(Root.AnimationPlay(directionNo, 1, 0, 1, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE));
        }

        public void PlayShoot(Dir dir, int arrowImageId)
        {
            if (_isEquipWeapon == false)
            {
                Root.HideSetForce(_weaponId, false);
                _equipmentWeaponRestoreState = SSPlayerEquipmentWeaponRestoreState.Visible;
            }

            // Arrow textures go into slot 1. Unlike the equipment texture helpers, a missing
            // texture here is not returned on early; the assertions below fire instead.
            var texture = AssetBundleAssetLoader.Load<Texture2D>($"Images/SpriteStudio/Equipment/arrow_{arrowImageId:D2}");

            Assert.IsNotNull(texture);
            Assert.IsTrue(Root.TextureChangeTableMaterial(1, texture));

            _state = SSCharacterState.Shoot;

            // For bows, the Shoot base index is used for the direction.
            var directionNo = GetDirectionNo(dir, _param.Shoot);
            Assert.IsTrue(Root.AnimationPlay(directionNo, 1, 0, 1, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE));
        }

        public void PlayScratch()
        {
            _state = SSCharacterState.Scratch;
            Assert.IsTrue(Root.AnimationPlay(_param.Scratch, 1, 0, 1, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE));
        }

        public void PlayYawn()
        {
            _state = SSCharacterState.Yawn;
            Assert.IsTrue(Root.AnimationPlay(_param.Yawn, 1, 0, 1, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE));
        }

        /// <summary>
        /// Looks up the animation by name and plays it without setting _state, without checking the
        /// result and without restoring equipment. IsWalking and IsAttacking still report the last
        /// Play method.
        /// </summary>
        public void Play(string animationName, int playTimes = 1)
        {
            var frame = Root.IndexGetAnimation(animationName);
            Root.AnimationPlay(frame, playTimes);
        }

        /// <summary>
        /// Holds the trip animation at frame 39. The time rate of 0 means the playhead does not
        /// advance from that frame.
        /// </summary>
        public void FreezeFalldownLast()
        {
            _state = SSCharacterState.FreezeFalldownLast;

            Assert.IsTrue(Root.AnimationPlay(_param.Trip, 1, 39, 0, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE));
        }

        /// <summary>
        /// Sets weapon and effect visibility back to match _isEquipWeapon. If the wand swapped the
        /// texture and a weapon is equipped, it also reloads the sword texture. The state then
        /// returns to None, so a second call does nothing.
        /// </summary>
        void RestoreEquipmentWeapon()
        {
            if (_equipmentWeaponRestoreState == SSPlayerEquipmentWeaponRestoreState.None) return;
            Root.HideSetForce(_weaponId, !_isEquipWeapon);
            Root.HideSetForce(_effectId, !_isEquipWeapon);

            if (_equipmentWeaponRestoreState == SSPlayerEquipmentWeaponRestoreState.VisibleAndImage
                && _isEquipWeapon)
            {
                // 杖を使っているとき、もとの texture に戻す
                ChangeEquipWeaponTexture(_equipWeaponImageId);
            }

            _equipmentWeaponRestoreState = SSPlayerEquipmentWeaponRestoreState.None;
        }

        /// <summary>
        /// Works only for the bomber enemies and only on a real change. Going from Alert to Active
        /// is refused.
        /// </summary>
        public void ChangeBlastMode(BlastMode blastMode)
        {
            if (IsBomberSeries == false || _blastMode == blastMode) return;

            // 戦闘状態 => 待機状態への変更は許容しない
            if (_blastMode == BlastMode.Alert && blastMode == BlastMode.Active) return;

            // The two paths match image ids 15 and 34. Whichever exists receives the mode.
            var child = GameObject.transform.Find("position/doukasen/enemy_15_enemy_15_sub")
                        ?? GameObject.transform.Find("position/doukasen/enemy_34_enemy_34_sub");
            if (child != null)
            {
                var ssa = Library_SpriteStudio.Utility.Parts.RootGetChild(child.gameObject);
                ssa.ChangeBlastMode(blastMode);

                // The mode is recorded only when the child was found, so a failed lookup leaves
                // _blastMode unchanged and a later call can try again.
                _blastMode = blastMode;
            }
        }

        public void OnStatusAdded(StatusType statusType)
        {
            _statusView.Add(statusType);
        }

        public void OnStatusRemoved(StatusType statusType)
        {
            // When a bomber loses hard armour or fire or ice resistance, the fuse is asked to go
            // Active. ChangeBlastMode ignores that request while the mode is Alert.
            if (IsBomberSeries && (statusType == StatusType.HardArmor ||
                                   statusType == StatusType.FireResistant ||
                                   statusType == StatusType.IceResistant))
            {
                ChangeBlastMode(BlastMode.Active);
            }

            _statusView.Remove(statusType);
        }

        /// <summary>
        /// Divisor of the frame counter in Morph. A larger value makes the pulse slower.
        /// </summary>
        float _morphSpeed = 30;
        /// <summary>
        /// Kept as a field, so a later Morph call starts with the previous call's last alpha
        /// already set.
        /// </summary>
        float _morphAlpha;

        public void SetMorphSpeed(float speed)
        {
            _morphSpeed = speed;
        }

        /// <summary>
        /// Loops without end, re-tinting every 0.017 seconds, so the caller must stop the
        /// coroutine. The overlay stays until ReleaseColorBlendOverwrite.
        /// </summary>
        public IEnumerator Morph()
        {
            var ow = Root.DataGetColorBlendOverwrite();

            WaitForSeconds wait = new WaitForSeconds(0.017f);
            var frameCount = 0;
            var isOverMinAlpha = false;
            while (true)
            {
                // Pulses between 0 and 0.66. With a speed of 30, frame 12 gives 0.66 × sin(0.4) ≈
                // 0.257 and frame 13 gives ≈ 0.277.
                var alpha = 0.66f * (float) Math.Abs(Math.Sin(frameCount / _morphSpeed));
                // This checks the previous step's alpha. Once it has gone above 0.26, 0.26 becomes
                // the minimum for the rest of the loop, so the tint never fades out fully again.
                if (_morphAlpha > 0.26f)
                {
                    isOverMinAlpha = true;
                }

                _morphAlpha = Math.Max(isOverMinAlpha ? 0.26f : 0, alpha);
                var morphColor = new Color(101f / 255f, 18f / 255f, 39f / 255f, _morphAlpha);

                ow.SetOverall(KindColorOperation.MIX, ref morphColor);

                frameCount++;
                yield return wait;
            }
        }

        /// <summary>
        /// デビルくん顕現
        /// </summary>
        public IEnumerator DevilAppear()
        {
            // Sets a tint, fades the body and shadow in from 0 to 1 over 0.8 seconds, and waits
            // 1.3 seconds. It then fades the overlay from opaque white to transparent over 2
            // seconds.
            var ow = Root.DataGetColorBlendOverwrite();

            var beforeColor = new Color(0.6666667f, 0.45490196f, 0.8745098f);
            ow.SetOverall(KindColorOperation.MIX, ref beforeColor);

            yield return CAction.Lerp(0.8f, 0f, 1f, a => { SetAlpha(a); });

            yield return new WaitForSeconds(0.8f + 0.5f);

            yield return CAction.Lerp(2f, 1f, 0f, a =>
            {
                var afterColor = new Color(1f, 1f, 1f, a);
                ow.SetOverall(KindColorOperation.MIX, ref afterColor);
            });
        }

        /// <summary>
        /// Returns the CAction enumerator directly, so nothing runs until the caller iterates it.
        /// </summary>
        public IEnumerator FadeAlpha(float duration, float fromAlpha, float toAlpha)
        {
            return CAction.Lerp(duration, fromAlpha, toAlpha, a => { SetAlpha(a); });
        }

        public IEnumerator FadeAlpha(EaseType easeType, float duration, float fromAlpha, float toAlpha)
        {
            return CAction.Ease(easeType, duration, fromAlpha, toAlpha, a => { SetAlpha(a); });
        }

        /// <summary>
        /// With the defaults (0 to 1), the character ends fully covered in white, and the overlay
        /// stays until another fade or a release.
        /// </summary>
        public IEnumerator FadeWhite(float duration, float fromAlpha = 0f, float toAlpha = 1f)
        {
            return Fade(duration, Color.white, fromAlpha, toAlpha);
        }

        /// <summary>
        /// Keeps the RGB fixed and animates only the alpha of the MIX overlay.
        /// </summary>
        public IEnumerator Fade(float duration, Color color, float fromAlpha = 0f, float toAlpha = 1f)
        {
            var ow = Root.DataGetColorBlendOverwrite();
            yield return CAction.Lerp(duration, fromAlpha, toAlpha, a =>
            {
                var cur = new Color(color.r, color.g, color.b, a);
                ow.SetOverall(KindColorOperation.MIX, ref cur);
            });
        }

        public IEnumerator FadeEase(EaseType easeType, float duration, Color color, float fromAlpha = 0f, float toAlpha = 1f)
        {
            var ow = Root.DataGetColorBlendOverwrite();
            yield return CAction.Ease(easeType, duration, fromAlpha, toAlpha, a =>
            {
                var cur = new Color(color.r, color.g, color.b, a);
                ow.SetOverall(KindColorOperation.MIX, ref cur);
            });
        }
        
        /// <summary>
        /// 脱出演出
        /// </summary>
        public IEnumerator EffectExit(MainSystem sys)
        {
            // Clears the status icons and moves the character to z 0, so the exit effect at z 0.01
            // lines up with it.
            _statusView.Clear();
            SetPositionZ(0f);

            // Both coroutines run in parallel, and this one finishes when both are done.
            yield return sys.Parallel(
                EffectEscapeSub(),
                SSEffect.Exit(Root.transform.position, z: 0.01f));
        }

        /// <summary>
        /// Two time-based flashes of about 0.1667 seconds each: blue fades in, then the colour
        /// moves to opaque white. Finally the body and shadow are made fully transparent.
        /// </summary>
        public IEnumerator EffectEscapeSub()
        {
            var ow = Root.DataGetColorBlendOverwrite();

            // フラッシュ1回目
            var elapsed = 0f;
            const float duration = 0.1667f; // 10 frames
            while (elapsed <= duration)
            {
                // The blue alpha rises from 0 to 196/255 as elapsed runs from 0 to the duration.
                // At half the duration it is 98/255.
                var blueAlpha = 196f * (elapsed / duration);
                var blueColor = new Color(128f / 255f, 196f / 255f, 255f / 255f, blueAlpha / 255f);
                ow.SetOverall(KindColorOperation.MIX, ref blueColor);

                elapsed += Time.deltaTime;
                yield return null;
            }

            // フラッシュ2回目
            elapsed = 0f;
            while (elapsed <= duration)
            {
                // r goes from 0 to 1. Red and green move from the first flash's blue toward 255,
                // and alpha goes from 196 to 255, ending white and opaque.
                var r = elapsed / duration;
                var blueColorRed = Mathf.Lerp(128f, 255f, r);
                var blueColorGreen = Mathf.Lerp(196f, 255f, r);
                var blueColorAlpha = Mathf.Lerp(196f, 255f, r);
                var blueColor = new Color(blueColorRed / 255f, blueColorGreen / 255f, 1f, blueColorAlpha / 255f);
                ow.SetOverall(KindColorOperation.MIX, ref blueColor);

                elapsed += Time.deltaTime;
                yield return null;
            }

            // Only opacity is changed here. The colour overlay is left in place.
            SetAlpha(0);
        }

        /// <summary>
        /// Drops a faded copy of the character from one map chip above onto this one, then flashes
        /// white.
        /// </summary>
        public IEnumerator EffectRevive(MainSystem sys)
        {
            // レイの出現とアルファ値を重ねる
            var sub = Create(CharacterType.Player, _imageId); // 重ねる用のキャラ
            // Waits one frame before stripping the copy's equipment, shadow and animation.
            yield return null;
            sub.RemoveWeapon();
            sub.RemoveShield();
            sub.RemoveHeadgear();
            sub.HideShadow();
            sub.StopAnimation();

            var dstPos = Root.transform.position;
            // Starts one map chip higher than this character, at the same x and z.
            var src = new Vector3(dstPos.x, dstPos.y + Config.ActualMapChipSize, dstPos.z);
            var dst = dstPos;
            sub.Root.transform.position = src;

            sys.Play(BrateVo.DotRike.ResourceModel.SoundEffects.PlayerRevive);

            var duration = 1.1f;
            var elapsed = 0f;
            while (elapsed <= duration)
            {
                var r = elapsed / duration;
                // Eases only y with OutCubic over 1.1 seconds, while the copy's alpha rises
                // linearly from 0.2 to 0.9.
                var y = UTween.Ease(EaseType.OutCubic, src.y, dst.y, r);
                var pos = sub.Root.transform.position;
                pos.y = y;
                sub.Root.transform.position = pos;
                sub.SetAlpha(Mathf.Lerp(0.2f, 0.9f, r));

                elapsed += Time.deltaTime;
                yield return null;
            }

            // This character starts walking south before the copy is removed, so the flash plays
            // over the live character.
            PlayWalk(Dir.S, 1);
            sub.Dispose();

            // Fades to white over 0.3 seconds, holds for 0.08, and fades back over 0.2. The
            // overlay remains attached at alpha 0 afterwards.
            yield return FadeWhite(0.3f);
            yield return new WaitForSeconds(0.08f);
            yield return FadeWhite(0.2f, 1, 0);
        }

        public void ReleaseColorBlendOverwrite()
        {
            Root.DataReleaseColorBlendOverwrite();
        }

        /// <summary>
        /// Creates a temporary enemy that fades in and rises out of a crystal effect, then disposes
        /// both when the effect ends.
        /// </summary>
        public IEnumerator EnemyCrystal(int enemyImageId, Dir playerDir, Vector3 enemyCrystalPosition, bool isHideWeaponTrail)
        {
            // 剣の軌跡を消す
            if (isHideWeaponTrail && _isEquipWeapon)
            {
                Root.HideSetForce(_effectId, true);

                _equipmentWeaponRestoreState = SSPlayerEquipmentWeaponRestoreState.Visible;
            }

            var enemy = Create(CharacterType.Enemy, enemyImageId);
            // Raises the enemy 40 dots above the crystal position, minus a quarter map chip.
            var enemyPositionDefault =
                enemyCrystalPosition +
                new Vector3(0, Utils.Dot2Size(40) - Config.ActualMapChipSize / 4f);
            enemy.UpdatePosition(enemyPositionDefault);
            enemy.HideShadow();
            enemy.PlayWalk(playerDir, 1);
            enemy.SetAlpha(0);

            yield return null; // Animator のバグを回避するために「ちょっと経った」状態に 1frame かかると Animator がバグる
            enemy.StopAnimation();

            var effectGameObject = SSEffect.GetEnemyCrystalGameObject(enemyCrystalPosition);
            var effect = Library_SpriteStudio.Utility.Parts.RootGetChild(effectGameObject);
            effect.AnimationPlay(-1, 1, -1, 0, Script_SpriteStudio_Root.PlayStyle.NO_CHANGE);

            var offsetY = 0;
            while (effect.AnimationCheckPlay())
            {
                var frame = effect.FrameNoNow;
                // The fade-in runs over effect frames 30 to 40, and the fade-out over frames 80 to
                // 90. Example: frame 35 gives alpha 0.5, and frame 85 gives 0.5.
                if (30 <= frame && frame <= 40)
                {
                    // フェードイン（30-40frame）
                    var r = (frame - 30) / 10f;
                    enemy.SetAlpha(r);
                }

                if (80 <= frame && frame <= 90)
                {
                    // フェードアウト（80-90frame）
                    var r = 1f - (frame - 80) / 10f;
                    enemy.SetAlpha(r);
                }

                if (30 <= frame && frame <= 90)
                {
                    // 結晶から出現するとき（30-90frame）
                    var nextOffsetY = (int) ((frame - 30) * 6 / 60f);
                    // Between frames 30 and 90 the enemy rises 0 to 6 dots in whole steps; frame
                    // 50 gives (20 × 6) / 60 = 2. It is moved only when the step changes.
                    if (offsetY != nextOffsetY)
                    {
                        offsetY = nextOffsetY;
                        enemy.UpdatePosition(enemyPositionDefault + new Vector3(0f, Utils.Dot2Size(offsetY)));
                    }
                }

                yield return null;
            }

            // Runs only after the effect animation stops. The temporary enemy is disposed and the
            // effect object destroyed.
            enemy.Dispose();
            UnityEngine.Object.Destroy(effectGameObject);
        }
    }
}
