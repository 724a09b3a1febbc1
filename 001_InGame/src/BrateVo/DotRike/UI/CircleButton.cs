/*
 * Limits a button's hit area to a circle. The screen point is converted into the rect's local
 * space and offset by the rect's center, and a hit counts only within _distance units of that
 * center. A _distance of 0 accepts the whole rect.
 */
using UnityEngine;

namespace BrateVo.DotRike.UI
{
    /// <summary>ボタンの判定をレクトトランスフォームから円形に変更します</summary>
    public class CircleButton : ButtonBase, ICanvasRaycastFilter {
        
        //最小値は0にして見た目と判定１ｐｘくらいのために数値いれた
        [SerializeField] float _distance;

        public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) {

            if (_distance == 0) return true; 

            Vector2 localPosition;
            RectTransform rectTransform = GetComponent<RectTransform>();
            RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, sp, eventCamera, out localPosition);
            localPosition -= (rectTransform.rect.center);
            return localPosition.magnitude <= _distance;
        }
    }
}
