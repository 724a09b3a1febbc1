/*
 * Maps asset kinds and numeric ids to resource paths and loads item sprites. BundlePath only
 * builds strings, usually zero-padding ids with formats such as D2 or D5. These formats set a
 * minimum width and never truncate. ResourceLoader goes through AssetBundleAssetLoader. For item
 * categories without a case, or names missing from the item sheet, it falls back to a plain white
 * dummy sprite.
 */
using BrateVo.DotRike;
using UnityEngine;

namespace InGame
{
    /// <summary>
    /// バンドルパス
    /// </summary>
    public static class BundlePath {
        // 白四角
        public static string GetDummySprite() { return "Prefabs/Dummy/white"; }
        /// <summary>
        /// Returns the same path as GetDummySprite.
        /// </summary>
        public static string GetWhite()       { return "Prefabs/Dummy/white"; }
        public static string GetBlack40x40()  { return "Prefabs/Spotlight/black40x40"; }
        /// <summary>ハイライトレイヤー（スポットライト）の部屋切り抜きスプライト</summary>
        public static string GetRoomMask()    { return "Prefabs/Spotlight/RoomMask"; }
        public static string GetSpotlight()    { return "Prefabs/Spotlight/Spotlight"; }

        // マップチップ
        public static string GetMapChipPrefab()          { return "Prefabs/MapChip/mapchip"; }
        public static string GetMapChipTorchPrefab()     { return "Prefabs/MapChip/mapchipTorch"; }
        public static string GetMapChipRemainsBgPrefab() { return "Prefabs/MapChip/mapchipset_06_bg"; }
        /// <summary>
        /// Example: id 6 gives Images/Floor/mapchipset_06_torch; D2 is a minimum width, so id 123
        /// gives mapchipset_123_torch.
        /// </summary>
        public static string GetTorchAnimationClip(int id) { return $"Images/Floor/mapchipset_{id:D2}_torch" ; }
        public static string GetMapChipSet(int id)       { return $"Images/Floor/mapchipset_{id:D2}" ; }

        // ヘッダー画像
        public static string GetHeaderCharacterImagePath(int imageId) { return $"Images/Character/Header/{imageId:D2}"; }
        // アイコン画像
        public static string GetMenuIconCharacterImagePath(int imageId) { return $"Images/Character/MenuIcon/{imageId:D2}"; }

        // ダンジョンイメージ
        public static string GetDungeonTypeImagePath(DungeonType type) { return $"Images/Dungeon/{type.ToString()}" ; }
        /// <summary>冒険サムネイル</summary>
        public static string GetExpeditionImagePath(int imageId)      { return $"Images/Expedition/{imageId:D5}" ; }
        public static string GetGalleryThumbnailImagePath()           { return $"Images/Gallery/GalleryThumbnailAtlas" ; }
        /// <summary>
        /// The category's integer value comes first, then the id padded to two digits: type 3 with
        /// id 7 gives Images/ChargeShop/Thumbnail/307.
        /// </summary>
        public static string GetChargeShopThumbnailImagePath(ChargeShopProductType type, int imageId) { return $"Images/ChargeShop/Thumbnail/{(int)type:D1}{imageId:D2}" ; }
        public static string GetThumbnailImagePath(int imageId)
        {
            // Five-digit padding: id 42 gives Images/Thumbnail/00042.
            return $"Images/Thumbnail/{imageId:D5}" ;
        }

        // 状態異常アイコン
        public static string GetStatusIcon(StatusType statusType)
        {
            // The switch sits in an immediately invoked lambda so each case can return directly.
            // Sleep, Stun and LongSleep share one icon, and both capture-rate states share
            // another.
            string iconId = new System.Func<StatusType,string>((type) => {
                switch (type)
                {
                case StatusType.Sleep:
                case StatusType.Stun:
                case StatusType.LongSleep:
                    return "effect_status_sleep";
                case StatusType.Confusion:
                    return "effect_status_confusion";
                case StatusType.Blindness:
                    return "effect_status_blindness";
                case StatusType.Fast:
                    return "effect_status_fast";
                case StatusType.Slow:
                    return "effect_status_slow";
                case StatusType.Seal:
                    return "effect_status_seal";
                case StatusType.Poison:
                    return "effect_status_poison";
                case StatusType.EyeWash:
                    return "effect_status_eyewash";
                case StatusType.Invincible:
                    return "effect_status_invincible";
                case StatusType.Crystalize:
                    return "effect_status_crystal";
                case StatusType.ShadowBind:
                    return "effect_status_shadowbind";
                case StatusType.Reflect:
                    return "effect_status_reflection";
                case StatusType.Awaken:
                    return "effect_status_awakening";
                case StatusType.Adversity:
                    return "effect_status_adversity";
                case StatusType.Destroy:
                    return "effect_status_destruct";
                case StatusType.CaptureRateUp:
                case StatusType.CaptureRateDown:
                    return "effect_status_capture_rate_up";
                default:
                    // Any other status has no icon, and this null passes through to the caller.
                    return null;
                }
            })(statusType);

            // Example: Poison gives SpriteStudio/effect_status/Prefab/effect_status_poison; a null
            // iconId returns null rather than a bare prefix.
            return (iconId == null) ? null : "SpriteStudio/effect_status/Prefab/" + iconId;
        }

        public static string GetPopupDigit(int digit, PopupFontColor fontColor)
        {
            // Precondition: digit must be 0 to 9, since the prefab name holds exactly one digit
            // character.
            Assert.IsTrue(0 <= digit && digit < 10);
            
            string colorChar = "";
            switch (fontColor)
            {
                case PopupFontColor.Green:
                    colorChar = "g";
                    break;
                case PopupFontColor.Red:
                    colorChar = "r";
                    break;
                case PopupFontColor.White:
                    colorChar = "w";
                    break;
                case PopupFontColor.Yellow:
                    colorChar = "y";
                    break;
                case PopupFontColor.Blue:
                // Blue and any colour not listed above fall through to b.
                default:
                    colorChar = "b";
                    break;
            }
            
            // Example: Red with 7 gives Prefabs/Digits/damage_fig_r7.
            return $"Prefabs/Digits/damage_fig_{colorChar}{digit}";
        }

        // ポップアップmiss
        public static string GetPopupMiss()
        {
            // The interpolated strings here have no placeholders, so each popup getter returns a
            // fixed path.
            return $"Prefabs/Floor/damage_fig_miss";
        }

        // ポップアップ抵抗
        public static string GetPopupResist()
        {
            return $"Prefabs/Floor/damage_fig_resist";
        }

        // ポップアップクリティカル
        public static string GetPopupCritical()
        {
            return $"Prefabs/Floor/damage_fig_critical";
        }

        // 矢
        public static string GetArrow(int no)
        {
            // Example: no 5 gives Prefabs/Arrow/item_arrow_05.
            return $"Prefabs/Arrow/item_arrow_{no:D2}";
        }

        // ドラマビュー
        public static string GetDramaView() { return "Prefabs/UI/DramaView";}
        public static string GetPlayerCharacter(int characterIndex) {
            // Ids of 100 or more switch to five-digit padding: 5 puts player_05 three times in the
            // path, 123 gives player_00123.
            if (characterIndex >= 100) { return $"SpriteStudio/player_{characterIndex:D5}/Prefab/player_{characterIndex:D5}_player_{characterIndex:D5}"; }
            else { return $"SpriteStudio/player_{characterIndex:D2}/Prefab/player_{characterIndex:D2}_player_{characterIndex:D2}"; }
        }
        public static string GetMapobjCursorTurn() { return "SpriteStudio/mapobj/Prefab/mapobj_cursor_turn"; }
        public static string GetMapobjCharShadow() { return "SpriteStudio/mapobj/Prefab/mapobj_char_shadow"; }
        public static string GetEnemyCharacter(int imageId) {
            // Same split as players: 42 gives enemy_42, 150 gives enemy_00150.
            if (imageId >= 100) { return $"SpriteStudio/enemy_{imageId:D5}/Prefab/enemy_{imageId:D5}_enemy_{imageId:D5}"; }
            else { return $"SpriteStudio/enemy_{imageId:D2}/Prefab/enemy_{imageId:D2}_enemy_{imageId:D2}"; }
        }
        /// <summary>
        /// NPC ids use two-digit padding only, so an id such as 123 still prints in full as
        /// npc_123.
        /// </summary>
        public static string GetNpcCharacter(int imageId) { return $"SpriteStudio/npc_{imageId:D2}/Prefab/npc_{imageId:D2}_npc_{imageId:D2}"; }
        /// <summary>
        /// name is inserted as given, e.g. "arrow" gives
        /// SpriteStudio/mapobj/Prefab/mapobj_trap_arrow.
        /// </summary>
        public static string GetTrap(string name) { return $"SpriteStudio/mapobj/Prefab/mapobj_trap_{name}"; }
        public static string GetStairsInBottomFloor()  { return "SpriteStudio/mapobj/Prefab/mapobj_exit"; }
        public static string GetCrystalAppear() { return "SpriteStudio/mapobj/Prefab/mapobj_exit_appear"; }
        /// <summary>
        /// Example: image 2 gives mapobj_treasurebox_02.
        /// </summary>
        public static string GetTreasureBox(int imageId) { return $"SpriteStudio/mapobj/Prefab/mapobj_treasurebox_{imageId:D2}"; }
        public static string GetTreasureBoxKirakira() { return "SpriteStudio/mapobj/Prefab/mapobj_treasurebox_kirakira"; }
        public static string GetItemLayer() { return "Prefabs/Layer/ItemLayer" ;}
        public static string GetMapLayer() { return "Prefabs/Layer/MapLayer" ;}
        public static string GetMinimapLayer() { return "Prefabs/Layer/MinimapLayer" ;}
        public static string GetSpotlightLayer() { return "Prefabs/Layer/SpotlightLayer" ;}

        // チュートリアルナビゲーション
        public static string GetTutorialNavigationPrefabPath() { return "Prefabs/UI/TutorialNavigation" ; }

        // デバッグ
        public static string GetDebugLine() { return "Prefabs/Debug/DebugLine" ;}
    }

    /// <summary>
    /// リソースローダ
    /// </summary>
    public static class ResourceLoader {
        /// <summary>
        /// 白い無地の四角
        /// </summary>
        public static Sprite LoadDummySprite() {
            // Asserts the sprite exists, since both item-icon fallbacks below return it.
            Sprite sp = AssetBundleAssetLoader.Load<Sprite>("Images/white");
            Assert.IsNotNull(sp);
            return sp;
        }

        /// <summary>
        /// アイテム画像ロード
        /// </summary>
        public static Sprite LoadItemIconSprite(ItemCategoryType type) {
            // The name uses the category's integer value without padding, e.g. value 3 gives
            // itemset_00_3.
            var spriteName = $"itemset_00_{(int)type}";
            // Each call loads the whole itemset_00 sheet and searches it by name.
            var values = AssetBundleAssetLoader.LoadAll<Sprite>("Images/Floor/itemset_00");
            var sprite = System.Array.Find(values, e => e.name == spriteName);
            // Array.Find returns null when no sprite matches, so an unmatched category gets the
            // dummy sprite.
            if (sprite == null) { return LoadDummySprite(); }
            return sprite;
        }

        /// <summary>
        /// アイテム画像ロード
        /// </summary>
        public static Sprite LoadItemIconSprite(ItemCategoryType itemType, int imageId) {
            // An empty path marks a category with no case below.
            string path = string.Empty;
            // Each listed category maps to Images/Item/<name>_<id>, e.g. Potion with id 4 gives
            // Images/Item/potion_04.
            switch (itemType) {
                case ItemCategoryType.Arrow:
                    path = $"Images/Item/arrow_{imageId:D2}";
                    break;
                case ItemCategoryType.Bread:
                    path = $"Images/Item/bread_{imageId:D2}";
                    break;
                case ItemCategoryType.Gold:
                    path = $"Images/Item/gold_{imageId:D2}";
                    break;
                case ItemCategoryType.Potion:
                    path = $"Images/Item/potion_{imageId:D2}";
                    break;
                case ItemCategoryType.Ring:
                    path = $"Images/Item/ring_{imageId:D2}";
                    break;
                case ItemCategoryType.Rod:
                    path = $"Images/Item/rod_{imageId:D2}";
                    break;
                case ItemCategoryType.Scroll:
                    path = $"Images/Item/scroll_{imageId:D2}";
                    break;
                case ItemCategoryType.Shield:
                    path = $"Images/Item/shield_{imageId:D2}";
                    break;
                case ItemCategoryType.Sword:
                    path = $"Images/Item/sword_{imageId:D2}";
                    break;
                case ItemCategoryType.Crystal:
                    path = $"Images/Item/crystal_{imageId:D2}";
                    break;
                case ItemCategoryType.Ticket:
                    path = $"Images/Item/ticket_{imageId:D2}";
                    break;
                case ItemCategoryType.Headgear:
                    path = $"Images/Item/headgear_{imageId:D2}";
                    break;
                case ItemCategoryType.Meat:
                    path = $"Images/Item/meat_{imageId:D2}";
                    break;
                case ItemCategoryType.Medal:
                    path = $"Images/Item/medal_{imageId:D2}";
                    break;
            }
            
            // Categories without a case keep the empty path and get the dummy sprite.
            if (System.String.IsNullOrEmpty(path)) { return LoadDummySprite(); }
            
            // Listed categories return whatever the loader gives, with no dummy fallback.
            return AssetBundleAssetLoader.Load<Sprite>(path);
        }
    }
}
