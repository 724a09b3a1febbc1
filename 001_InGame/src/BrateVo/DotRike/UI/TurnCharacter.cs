/*
 * Turns a character among eight directions by horizontal dragging on a given object. Each 50
 * pixels from the press point steps one direction from where the drag began, and the character
 * plays a walk whenever its facing changes.
 */
using InGame;
using UnityEngine;
using UnityEngine.EventSystems;

namespace BrateVo.DotRike.UI
{
    /// <summary>
    /// ドラッグで向きを変更するキャラクター
    /// </summary>
    public class TurnCharacter
    {
        public Dir Dir => _dir;

        const int DragThreshold = 50;
        SSCharacter _character;
        Dir _dir;
        public TurnCharacter(SSCharacter character, GameObject go)
        {
            _character = character;
            _dir = Dir.Down;
            Dir startDir = _dir;
            go.AddDragEventTriger(_ => startDir = _dir, d =>
            {
                _character.DeactivateStatusIcon();
                SetDir(startDir, (int)(d.position.x - d.pressPosition.x) / DragThreshold);
            }, null);
        }

        public void ResetDir()
        {
            _dir = Dir.Down;
        }


        /// <summary>
        /// Moves p steps forward or back from startDir, modulo 8. From start 2, a +120 px drag
        /// gives p = 2 and direction 4, and a -60 px drag gives p = -1 and (7 + 2) % 8 = 1. Integer
        /// division truncates toward zero, so a drag within 49 px either side leaves p at 0.
        /// </summary>
        private void SetDir(Dir startDir, int p)
        {
            Dir prevDir = _dir;
            if (p >= 0)
            {
                _dir = (Dir)((p + (int)startDir) % 8);
            }
            else
            {
                _dir = (Dir)((7 - Mathf.Abs(p + 1) % 8 + (int)startDir) % 8);
            }
            if (prevDir != _dir)
                _character.PlayWalk(_dir, 1f, false);
        }
    }
}
