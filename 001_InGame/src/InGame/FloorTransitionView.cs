/*
 * Animates the floor transition screen. FadeIn fills in the floor name, the floor number and the
 * optional elapsed-time and difference texts, fades the background in, switches off the scene mask
 * once the screen is covered, then fades the text in. FadeOut fades the background and then the
 * text away. Both are coroutines that the caller runs.
 */
using System;
using System.Collections;
using WelneLio.Timeline;
using WelneLio.UI.Controls;
using BrateVo.DotRike;
using UnityEngine;
using UnityEngine.UI;
using WelneLio;

namespace InGame
{
    public class FloorTransitionView : CommonView
    {
        [SerializeField] private Image _backgroundImage;
        [SerializeField] private CanvasGroup _textCanvasGroup;
        [SerializeField] private Text _floorNameText;
        [SerializeField] private Text _floorNumberText;

        [SerializeField] private GameObject _timeGroup;
        [SerializeField] private Text _elapsedTimeText;
        [SerializeField] private Text _diffTimeText;
        [SerializeField] private Animator _diffTimeAnimator;

        public IEnumerator FadeIn(string floorName, int floorNumber, int floorCount, TimeSpan? elapsedTime, int? bestSeconds, Image sceneTransitionMask)
        {
            _floorNameText.text = floorName;
            _floorNumberText.text = string.Format("{0}F <size=36>/ {1}F</size>", floorNumber, floorCount);

            // Without an elapsed time the whole time group is hidden. With one, the difference
            // text appears only when the best time is positive.
            if (elapsedTime.HasValue)
            {
                _timeGroup.SetActive(true);
                _elapsedTimeText.text = elapsedTime.Value.FormatDigital();

                if (bestSeconds != null && bestSeconds > 0)
                {
                    int totalSeconds = (int)elapsedTime.Value.TotalSeconds;
                    // diff is elapsed minus best in whole seconds. An elapsed 95 against a best of
                    // 90 gives 5, shown with a '+' in red; a faster run gets a '-' in green, and a
                    // tie has no sign and is shown in green.
                    int diff = totalSeconds - bestSeconds.Value;

                    string difftString = new TimeSpan(0, 0, Math.Abs(diff)).FormatDigital();
                    string r = diff == 0 ? "" : diff > 0 ? "+" : "-";

                    difftString = $"[ {r}{difftString} ]".ToRichText(diff > 0 ? "#FF0000" : "#00FF00");
                    _diffTimeText.text = difftString;
                    _diffTimeText.gameObject.SetActive(true);
                    _diffTimeAnimator.SetTrigger("Start");
                }
                else
                {
                    _diffTimeText.gameObject.SetActive(false);
                }
            }
            else
            {
                _timeGroup.SetActive(false);
            }

            // 特殊な階は階層を非表示にする
            switch (floorNumber)
            {
                // These two floor numbers hide both the name and number texts; every other value
                // shows them.
                case -300:
                case -100:
                    _floorNameText.gameObject.SetActive(false);
                    _floorNumberText.gameObject.SetActive(false);
                    break;

                default:
                    _floorNameText.gameObject.SetActive(true);
                    _floorNumberText.gameObject.SetActive(true);
                    break;
            }

            // The text starts transparent, so only the background shows during its 0.4s fade.
            // After a further 0.2s the scene mask is switched off behind the now opaque
            // background.
            _textCanvasGroup.alpha = 0.0f;
            yield return _backgroundImage.Fade(0.0f, 1.0f, 0.4f);
            yield return new WaitForSeconds(0.2f);

            sceneTransitionMask.gameObject.SetActive(false);
            // When the floor name is empty the text fade is skipped and the text stays
            // transparent.
            if (!string.IsNullOrEmpty(_floorNameText.text))
            {
                yield return _textCanvasGroup.FadeAsync(1.0f, 0.6f, null);
            }
        }

        public IEnumerator FadeOut()
        {
            // The background fades out over 0.7s before the text fades over 0.2s, so the text
            // stays visible until the background is gone.
            yield return _backgroundImage.Fade(1.0f, 0.0f, 0.7f);
            yield return _textCanvasGroup.FadeAsync(0.0f, 0.2f, null);
        }
    }
}
