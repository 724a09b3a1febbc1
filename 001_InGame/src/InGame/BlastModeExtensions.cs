namespace InGame
{
    public static class BlastModeExtensions
    {
        /// <summary>
        /// Plays the bomber's fuse animation of the mode ("silent", "alert", "active") over and over; a sprite
        /// without that animation stays as it is.
        /// </summary>
        public static void ChangeBlastMode(this Script_SpriteStudio_Root root, BlastMode blastMode)
        {
            var index = root.IndexGetAnimation(blastMode.ToString().ToLowerInvariant());
            if (index >= 0)
            {
                root.AnimationPlay(index, 0);
            }
        }
    }
}
