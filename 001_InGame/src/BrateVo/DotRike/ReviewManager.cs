/*
 * Sends the player to the app's Google Play store page for a review, using the application
 * identifier.
 */
using BrateVo.DotRike.Game;
using UnityEngine;

namespace BrateVo.DotRike
{
    public class ReviewManager
    {
        private readonly string _appleId;
        public ReviewManager(GameModel game)
        {
            _appleId = game.Masters.HomeSettingMaster.AppleId;
		}

        public void Request()
        {
           Application.OpenURL("market://details?id=" + Application.identifier);
		}
	}
}
