/*
 * Mutable static tuning values for view range, camera offset, slow motion and walk-speed
 * correction.
 */
namespace InGame
{
	public static class DebugConfig
	{
		public static int ViewCols = 8; //表示範囲
		public static int CameraOffsetY = 70; //カメラ設定
		public static int SlowMotion = 100; //スローモーション設定
		public static int WalkSpeedCorrection = 0; //歩く速度補正
	}
}
