/*
 * Shows and animates a drama actor's face through a UI/Custom/DramaActor material on the actor's
 * Image, setting a face texture offset and a clip vector from sprite rectangles. SetFaceState
 * finds the sprite named after the state, cancels any blink already running for that actor, and
 * calls SetFaceSprite. For the None state it shows the Normal face and starts
 * BlinkAnimationIterator. The blink's cancellation source is kept per actor in _ctsByActor, so a
 * later SetFaceState on the same actor stops it.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using GeneratedCommon.Tasks;
using WelneLio;

namespace BrateVo.DotRike
{
    public static class DramaActorExtensions
    {
        public enum FaceType
        {
            None,
            Normal,
            Smile,
            Anger,
            Gag,
            Cry,
            Surprise,
            Pain,
            Puzzle,
            Happiness,
        }
        
        private const string ShaderName = "UI/Custom/DramaActor";
        private const string FaceTexPropertyName = "_FaceTex";
        private const string FaceClipPropertyName = "_FaceClip";
        private static readonly ConditionalWeakTable<GameObject, CancellationTokenSource> _ctsByActor =
            new ConditionalWeakTable<GameObject, CancellationTokenSource>();

        public static void SetFaceSprite(Sprite faceSprite, GameObject actorObject)
        {
            var image = actorObject.GetComponent<Image>();
            var material = image.material;
                
            // A new material is created whenever the Image has none, or has one with another
            // shader; an existing DramaActor material is reused.
            if (material == null || (material != null && material.shader.name != ShaderName))
                image.material = new Material(Shader.Find(ShaderName));

            if (faceSprite == null)
            {
                image.material.SetVector(FaceClipPropertyName, Vector4.zero);
                return;
            }

            var faceObject = GetFaceObject(actorObject);
            if (faceObject == null)
                return;

            if (faceObject.gameObject.activeInHierarchy)
            {
                faceObject.gameObject.SetActive(false);
            }

            var imageRect = image.rectTransform.rect;
            var spriteRect = image.sprite.rect;
            var mainTexture = image.mainTexture as Texture2D;
            // This is the Face child's offset from the image's lower-left corner in pixels: a
            // 400-wide image with anchorMin.x 0.25 and offsetMin.x 10 gives 110.
            var faceWidthOffset = imageRect.width * faceObject.anchorMin.x + faceObject.offsetMin.x;
            var faceHeightOffset = imageRect.height * faceObject.anchorMin.y + faceObject.offsetMin.y;
            // The border correction is 0 when the sprite has no left border, or one at least half
            // its width. Otherwise it is the gap between the displayed width and the sprite's own
            // width.
            var imageBorderWidth = image.sprite.border.x == 0 || image.sprite.border.x >= image.sprite.rect.width / 2
                ? 0
                : imageRect.width - spriteRect.width;
            var imageBorderHeight = image.sprite.border.y == 0 || image.sprite.border.y >= image.sprite.rect.height / 2
                ? 0
                : imageRect.height - spriteRect.height;
            // The texture offset is in UV units: a face sprite at x 512 in an atlas sprite at x 0,
            // with no border, a face offset of 110 and a 1024-wide texture, gives (512 − 110) /
            // 1024 ≈ 0.393.
            var tileWidth = (faceSprite.rect.x - spriteRect.x + imageBorderWidth - faceWidthOffset) / mainTexture.width;
            var tileHeight = (faceSprite.rect.y - spriteRect.y + imageBorderHeight - faceHeightOffset) / mainTexture.height;
            // The clip rectangle is the face rect shrunk by one pixel on each side, given as start
            // and end UVs: x 512 and width 128 on a 1024 texture give 513/1024 to 639/1024.
            var clipOffsetWidth = (faceSprite.rect.x + 1) / mainTexture.width;
            var clipOffsetHeight = (faceSprite.rect.y + 1) / mainTexture.height;
            var clipWidth = (faceSprite.rect.width - 2) / mainTexture.width + clipOffsetWidth;
            var clipHeight = (faceSprite.rect.height - 2) / mainTexture.height + clipOffsetHeight;
            // Offset and clip are set on the material from Image.GetModifiedMaterial, which
            // applies any material modifiers, not on image.material as in the null-sprite case.
            var mat = GetModifiedMaterial(actorObject);
            mat.SetTextureOffset(FaceTexPropertyName, new Vector2(tileWidth, tileHeight));
            mat.SetVector(FaceClipPropertyName, new Vector4(clipOffsetWidth, clipOffsetHeight, clipWidth, clipHeight));
        }

        public static RectTransform GetFaceObject(GameObject actorObject)
        {
            var transforms = actorObject.GetComponentsInChildren<RectTransform>(true);
            var parent = transforms.Where(x => x.name.Contains("Face")).FirstOrDefault();

            return parent != null ? parent : null;
        }

        public static Material GetModifiedMaterial(GameObject actorObject)
        {
            var image = actorObject.GetComponent<Image>();
            return image.GetModifiedMaterial(image.material);
        }

        public static string ToElementStateName(this FaceType faceType)
        {
            return ((int) faceType).ToZeroPadding(2);
        }

        public static void SetFaceState(string state, Sprite[] _sprites, GameObject actorObject)
        {
            var isNoneState = state == FaceType.None.ToElementStateName();
            var name = isNoneState ? FaceType.Normal.ToElementStateName() : state;
            var sprite = _sprites
                .Where(s => s.name == name)
                .FirstOrDefault();

            // Only the blink running for this actor is cancelled here.
            if (_ctsByActor.TryGetValue(actorObject, out var actorCts))
            {
                actorCts.Cancel();
                // The entry is removed because a later ConditionalWeakTable.Add throws for a key
                // that is already present.
                _ctsByActor.Remove(actorObject);
            }

            SetFaceSprite(sprite, actorObject);

            if (isNoneState)
            {
                // Blink frames are the sprites whose name contains the Normal name followed by an
                // underscore; they play in array order.
                var blinkSprites = _sprites
                    .Where(s => s.name.Contains(name + "_"))
                    .ToArray();

                if (blinkSprites.Count() > 0)
                {
                    var cts = new CancellationTokenSource();
                    _ctsByActor.Add(actorObject, cts);
                    TaskHelper.StartCoroutine(BlinkAnimationIterator(sprite, blinkSprites, actorObject,
                        cts.Token), actorObject).FireAndForget();
                }
            }
        }

        public static IEnumerator BlinkAnimationIterator(Sprite baseSprite, Sprite[] blinkSprites, GameObject actorObject, CancellationToken ct)
        {
            yield return Task.Delay(2000, ct);
            while (!ct.IsCancellationRequested)
            {
                // Range(0, 100) returns 0–99, so count is 1 or 2 blinks per cycle; a roll of 37
                // gives 2.
                var count = UnityEngine.Random.Range(0, 100) % 2 + 1;
                for (var i = 0; i < count; i++)
                {
                    // Each blink waits 130 ms, shows every frame for 24 ms, waits 66 ms and then
                    // restores the base face; cycles are separated by 2000 ms.
                    yield return Task.Delay(130, ct);

                    foreach (var sprite in blinkSprites)
                    {
                        SetFaceSprite(sprite, actorObject);
                        yield return Task.Delay(24, ct);
                    }
                    yield return Task.Delay(66, ct);
                    SetFaceSprite(baseSprite, actorObject);
                }

                yield return Task.Delay(2000, ct);
            }
            // Reached when the loop test finds the token cancelled; the base face is set back.
            SetFaceSprite(baseSprite, actorObject);
        }
    }
}
