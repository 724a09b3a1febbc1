/*
 * Wraps the Android notification plugin for the game: it clears badges at startup, on pause or
 * quit and on return from suspend, and schedules or cancels the end-of-expedition notification
 * when the player toggles push notifications in options. The current expedition's end time is both
 * the fire time and, through the plugin, the key used to cancel it.
 */
using BrateVo.DotRike.Game.Children;
using BrateVo.DotRike.Pages;
using System;

namespace BrateVo.DotRike
{
	/// <summary>
	/// 通知情報を管理するクラス
	/// </summary>
	public class LocalNotificationController : ILocalNotification
    {
        private ILocalNotification _localNotification = null;
        private OptionModel _model;

        public LocalNotificationController(OptionModel model, ExpeditionModel expeditionModel, ISuspend suspend)
        {
            this._model = model;
            _localNotification = new AndroidLocalNotification();
            BadgeClear();

            suspend.PausedOrQuitted.Subscribe(_ =>
            {
                BadgeClear();
            });
            suspend.ReturnFromSuspend.Subscribe(_ =>
            {
                BadgeClear();
            });

            _model.UsePushNotificationsChanged
                .Subscribe(usePushNotification =>
                {
                    var currentExpedition = expeditionModel.CurrentExpedition.Item;
                    // Toggling has no effect when no expedition is running.
                    if (currentExpedition == null)
                    {
                        return;
                    }
                    if (usePushNotification)
                    {
                        Schedule(currentExpedition);
                    }
                    else
                    {
                        // Cancelling relies on the same EndTime used when scheduling, since the
                        // plugin keys notifications by that time.
                        Cancel(currentExpedition);
                    }
                });
        }

        public void BadgeClear()
        {
            _localNotification?.BadgeClear();
        }

        public void Cancel(CurrentExpedition currentExpedition)
        {
            Cancel(currentExpedition.EndTime);
        }

		public void Cancel(DateTimeOffset fireDate)
		{
            _localNotification?.Cancel(fireDate);
		}

        public void Schedule(CurrentExpedition currentExpedition)
        {
            // The message inserts the expedition master's name into the home page's
            // finished-expedition format.
            Schedule(currentExpedition.EndTime, string.Format(TermDefinition.HomePage.ExpeditionFinishedMessageFormat, currentExpedition.ExpeditionMaster.Name));
        }

		public void Schedule(DateTimeOffset fireDate, string message)
		{
            _localNotification?.Schedule(fireDate, message);
		}
	}
}
