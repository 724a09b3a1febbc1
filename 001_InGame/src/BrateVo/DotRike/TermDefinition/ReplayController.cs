/*
 * Supplies two replay messages, an awaiting-replay notice and a capture overlay confirmation,
 * looked up on each read.
 */
namespace BrateVo.DotRike.TermDefinition
{
    public static class ReplayController
    {
        public static string AwaitReplayMessage => Terms.Get("ReplayController.AwaitReplayMessage");
        public static string ShowCaptureOverlayConfirmMessage => Terms.Get("ReplayController.ShowCaptureOverlayConfirmMessage");
    }
}
