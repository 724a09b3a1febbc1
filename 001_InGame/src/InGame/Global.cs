/*
 * Holds one static Transform reference that any code can read or replace.
 */
using BrateVo.DotRike;
using BrateVo.DotRike.Game;
using UniRx;
using UnityEngine;

namespace InGame
{
    public static class Global
    {
        public static Transform SpriteStudioView;
    }
}
