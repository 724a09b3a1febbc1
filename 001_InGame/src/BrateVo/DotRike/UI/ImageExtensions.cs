/*
 * Extension methods for Image that load a sprite from asset bundles through
 * AssetBundleAssetLoader, mostly with a path from InGame.BundlePath, and pass it to SetSprite.
 * Methods that read an atlas load every sprite at a path and pick one by a zero-padded number in
 * its name. SetSprite shows the Image's GameObject when it gets a sprite and hides it when the
 * sprite is null, so an image with nothing found is hidden instead of showing an older sprite.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace BrateVo.DotRike.UI
{
    /// <summary>画像をセットするための拡張クラス</summary>
    public static class ImageExtensions
    {
        /// <summary>ヘッダーに表示するキャラ画像をセットする</summary>
        /// <param name="image">セットするImageコンポーネント</param>
        /// <param name="imageId">DBに登録されている画像のId</param>
        public static void SetHeaderCharacterImage(this Image image, int imageId)
        {
            var sprite = AssetBundleAssetLoader.Load<Sprite>(InGame.BundlePath.GetHeaderCharacterImagePath(imageId));
            image.SetSprite(sprite);
        }

        /// <summary>キャラ図鑑で使用するキャラ画像をセットする</summary>
        /// <param name="image">セットするImageコンポーネント</param>
        /// <param name="imageId">StageBattleIdを入れる</param>
        public static void SetGalleryThumbnailImage(this Image image, int imageId)
        {
            var sprites = AssetBundleAssetLoader.LoadAll<Sprite>(InGame.BundlePath.GetGalleryThumbnailImagePath());
            // The id is padded to three digits, so 7 looks up the sprite named "007".
            image.SetSprite(sprites, imageId.ToString("000"));
        }

        /// <summary>ChargeShop用アイテム画像をセット</summary>
        public static void SetChargeShopThumbnailImage(this Image image, ChargeShopProductType type, int imageId)
        {
            var sprite = AssetBundleAssetLoader.Load<Sprite>(InGame.BundlePath.GetChargeShopThumbnailImagePath(type, imageId));
            image.SetSprite(sprite);
        }

        public static void SetDungeonTypeImage(this Image image, DungeonType type)
        {
            var sprite = AssetBundleAssetLoader.Load<Sprite>(InGame.BundlePath.GetDungeonTypeImagePath(type));
            image.SetSprite(sprite);
        }

        /// <summary>遠征アイコン用画像をセットする</summary>
        /// <param name="image">セットするImageComponent</param>
        /// <param name="imageId">セットする画像Id</param>
        public static void SetExpeditionImage(this Image image, int imageId)
        {
            var sprite = AssetBundleAssetLoader.Load<Sprite>(InGame.BundlePath.GetExpeditionImagePath(imageId));
            image.SetSprite(sprite);
        }

        /// <summary>グリッドサムネイルに表示するキャラ画像をセットする</summary>
        /// <param name="image">セットするImageコンポーネント</param>
        /// <param name="imageId">DBに登録されている画像のId</param>
        public static void SetThumbnailImage(this Image image, int imageId)
        {
            var sprite = AssetBundleAssetLoader.Load<Sprite>(InGame.BundlePath.GetThumbnailImagePath(imageId));
            // Passing true also resizes the image to the sprite's native size.
            image.SetSprite(sprite, true);
        }

        /// <summary>
        /// ゲームパッドメンパーのNo.でゲームパッドのアイコン画像をセット
        /// </summary>
        /// <param name="image">セットするImageコンポーネント</param>
        /// <param name="btnNo">ゲームパットのNo.</param>
        public static void SetGamePadIconImage(this Image image, GamePadController.ButtonType btnNo)
        {
            var spirteId = (int)btnNo;
            var sprites = AssetBundleAssetLoader.LoadAll<Sprite>("Images/UI/Switch/GamePadIconAtlas");
            // The button's enum value is padded to five digits, so a value of 3 looks up "00003".
            image.SetSprite(sprites, spirteId.ToString("00000"));
        }

        public static void SetSprite(this Image image, IEnumerable<Sprite> sprites, string name, bool setNativeSize = false)
        {
            // FirstOrDefault yields null when no name matches, which hides the image.
            var sprite = sprites.FirstOrDefault(x => x.name == name);
            image.SetSprite(sprite, setNativeSize);
        }

        public static void SetSprite(this Image image, Sprite sprite, bool setNativeSize = false)
        {
            // A null image is ignored.
            if (image == null)
            {
                return;
            }
            if (sprite != null)
            {
                // Re-activates an object that an earlier call hid because its sprite was null.
                if (!image.gameObject.activeSelf)
                {
                    image.gameObject.SetActive(true);
                }
                image.sprite = sprite;
                if (setNativeSize)
                {
                    image.SetNativeSize();
                }
            }
            else
            {
                // Clears the old sprite as well as hiding the object, so activating the object
                // elsewhere will not show that sprite.
                image.sprite = null;
                if (image.gameObject.activeSelf)
                {
                    image.gameObject.SetActive(false);
                }
            }
        }
    }
}
