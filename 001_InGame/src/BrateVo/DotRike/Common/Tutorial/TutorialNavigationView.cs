/*
 * A tutorial overlay that highlights a target UI object. It copies the target's anchors and size,
 * switches on a square or circle highlight image, and can show a guide balloon with text.
 * SetGuideBalloonLayout moves the balloon to the right-hand or left-hand layout.
 */
namespace BrateVo.DotRike.Common.Tutorial
{
    using WelneLio.UI.Controls;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// TutorialNavigationView component.
    /// </summary>
    public class TutorialNavigationView : CommonView
    {
        /// <summary>
        /// ナビゲーションの形状のタイプ
        /// </summary>
        public enum NavigationType
        {
            /// <summary>
            /// The values match the indexes that SqureImage and CircleImage read from
            /// _highlightImages.
            /// </summary>
            Square = 0,
            Circle
        }

        [SerializeField]
        private Image[] _highlightImages = null;

        [SerializeField]
        private CanvasGroup _guideCanvasGroup = null;

        [SerializeField]
        private Image[] _guideImages = null;

        [SerializeField]
        private Text _guideText = null;

        /// <summary>
        /// Index 0 of _highlightImages is the square highlight and index 1 is the circle, so the
        /// array needs at least two entries.
        /// </summary>
        private Image SqureImage => _highlightImages[0];
        private Image CircleImage => _highlightImages[1];

        /// <summary>
        /// button押下時に目標となるUIObjectのハイライト表示をする
        /// </summary>
        /// <param name="target">対象とするUIObject</param>
        /// <param name="type">対象とするUIObjectの形状</param>
        /// <param name="message">吹き出しのガイドメッセージ</param>
        public void StartNavigation(GameObject target, NavigationType type, string message = null)
        {
            var targetRt = target.GetComponent<RectTransform>();
            var rt = this.GetComponent<RectTransform>();

            // てきとーな計算している
            rt.pivot = new Vector2(0, 1);
            rt.anchorMax = targetRt.anchorMax;
            rt.anchorMin = targetRt.anchorMin;
            rt.anchoredPosition = Vector2.zero;
            rt.sizeDelta = targetRt.sizeDelta;

            // 指定した対象を変える
            switch (type)
            {
                // Only the chosen image is switched on here; neither image is switched off.
                case NavigationType.Square:
                    SqureImage.gameObject.SetActive(true);
                    break;
                case NavigationType.Circle:
                    CircleImage.gameObject.SetActive(true);
                    break;
            }

            // A null or empty message hides the balloon by alpha only, and the old text stays in
            // place.
            if (string.IsNullOrEmpty(message))
            {
                _guideCanvasGroup.alpha = 0f;
                return;
            }
            _guideText.text = message;
            _guideCanvasGroup.alpha = 1f;
        }

        /// <summary>
        /// 吹き出しの出る側を指定する
        /// </summary>
        /// <param name="isLeftHanded">コントローラーを持ってる方の手の指定</param>
        public void SetGuideBalloonLayout(bool isLeftHanded)
        {
            // Guide image 0 is used for the right-handed layout and image 1 for the left-handed
            // one.
            _guideImages[0].gameObject.SetActive(!isLeftHanded);
            _guideImages[1].gameObject.SetActive(isLeftHanded);
            var rt = _guideCanvasGroup.GetComponent<RectTransform>();
            // Vector2.right is (1, 0), so a left-handed layout pins the balloon to the
            // bottom-right corner, and otherwise it goes to the bottom-left.
            rt.pivot = isLeftHanded ? Vector2.right : Vector2.zero;
            rt.anchorMin = isLeftHanded ? Vector2.right : Vector2.zero;
            rt.anchorMax = isLeftHanded ? Vector2.right : Vector2.zero;
            // てきとーな計算している
            rt.anchoredPosition = new Vector2(isLeftHanded ? 2 : -2, -66);
        }
    }
}
