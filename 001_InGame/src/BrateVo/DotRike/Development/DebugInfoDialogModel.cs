/*
 * Backs the debug dialog. Its toggle properties write through to the shared DebugInfoViewModel and
 * then call that model's Invalidate, so the overlay's cached flags follow the change. Each action
 * method forwards one call to a sub-model of GameModel. InfoText is built from the screen size,
 * the instant-completion count and the region, once in the constructor and again on each
 * Invalidate. The ShowLog toggle hooks Unity's log event so that each received message is copied
 * into the view model's Log, and the overlay view appends every Log change to its log panel.
 * DeleteSavedata and ResetAll quit the application right after deleting data.
 */
using GeneratedCommon.Data;
using BrateVo.DotRike.Game;
using System.ComponentModel;
using UnityEngine;
namespace BrateVo.DotRike.Development
{
	public class DebugInfoDialogModel : BindableBase
	{
	/// <summary>
	/// Goes through the view model's IsDebug, which uses the ShowDebugButton storage key, so
	/// turning this on shows the debug button once the following Invalidate rereads that key.
	/// </summary>
	public bool IsDebug
	{
		get { return _debugInfo.IsDebug; }
		set
		{
			_debugInfo.IsDebug = value;
			OnPropertyChanged("IsDebug");
			// Invalidate makes the view model reread the stored flags; without it the overlay's
			// Text would keep using the values cached at the last read.
			_debugInfo.Invalidate();
		}
	}
	public bool IsFps
	{
		get { return _debugInfo.IsFps; }
		set
		{
			_debugInfo.IsFps = value;
			OnPropertyChanged("IsFps");
			_debugInfo.Invalidate();
		}
	}
	public bool IsMemoryUsage
	{
		get { return _debugInfo.IsMemoryUsage; }
		set
		{
			_debugInfo.IsMemoryUsage = value;
			OnPropertyChanged("IsMemoryUsage");
			_debugInfo.Invalidate();
		}
	}
	public bool IsBuildNumber
	{
		get { return _debugInfo.IsBuildNumber; }
		set
		{
			_debugInfo.IsBuildNumber = value;
			OnPropertyChanged("IsBuildNumber");
			_debugInfo.Invalidate();
		}
	}
	public bool ShowLog
	{
		get { return _debugInfo.ShowLog; }
		set
		{
			// Adding or removing the handler is what starts or stops log capture; the flag stored
			// below only drives the visibility of the log panel.
			if (value)
			{
				Application.logMessageReceived += HandleLog;
			}
			else
			{
				Application.logMessageReceived -= HandleLog;
			}
			_debugInfo.ShowLog = value;
			OnPropertyChanged("ShowLog");
		}
	}
	/// <summary>
	/// Only the message text is kept, and the stack trace and log type are dropped. Each message
	/// replaces the previous Log value.
	/// </summary>
	private void HandleLog(string logText, string stackTrace, LogType type)
	{
		_debugInfo.Log = logText;
	}
		private GameModel _game = null;
		private DebugInfoViewModel _debugInfo = null;
		public DebugInfoDialogModel(GameModel game, DebugInfoViewModel debugInfo)
		{
			_game = game;
			_debugInfo = debugInfo;
			Invalidate();
		}
		public void Invalidate()
		{
			// Produces text such as "Screen : 1080x1920", followed by the instant-completion line
			// and then a region line.
			var info = "";
			info += "Screen : " + Screen.width + "x" + Screen.height;
			info += GetExpeditionCompleteInstantlyLog();
			info += "\nRegion:" + PreciseLocale.GetRegion();

			InfoText = info;
		}
		private string GetExpeditionCompleteInstantlyLog()
		{
			var log = "\n遠征即完了回数 : ";

			// With no stored record the count reads "null". Otherwise the record's UTC date is
			// shown as year/month/day without zero padding, followed by its count, a slash and the
			// master limit.
			var data = _game.Repository.ExpeditionCompleteInstantlyLog.Item;
			if (data != null)
			{
				var time = data.DateTime.UtcDateTime;
				log += "(" + time.Year + "/" + time.Month + "/" + time.Day + ") " + data.Count;
			}
			else
			{
				log += "null";
			}

			log += "/" + _game.Masters.ExpeditionSettingMaster.CompleteInstantlyLimit;

			return log;
		}
		public void AddGold(int value)
		{
			_game.ItemModel.AddGold(value);
		}
		public void AddExpeditionTicket(int value)
		{
			_game.ExpeditionModel.AddExpeditionTicket(value);
		}
		public void AddMedal(int value)
		{
			_game.ItemModel.AddMedal(value);
		}
		public void DeleteSavedata()
		{
			_game.DeleteSyncResult();
			Application.Quit();
		}
		public void ClearCompleteInstantlyLog()
		{
			_game.ExpeditionModel.DebugClearCompleteInstantlyLog();
		}
		public void ResetReadDramas()
		{
			_game.ReadDramaModel.ClearReadDramas();
		}
		public void ResetReadTips()
		{
			_game.ReadTipsModel.ClearReadTips();
		}
		public void ResetRanking()
		{
			_game.DungeonModel.ClearScoreRankings();
		}
		public void ResetClientConfig()
		{
			_game.OptionModel.Delete();
		}
		public void ResetOpening()
		{
			_game.DungeonModel.DebugOpeningRedisplay();
		}
		public void ResetEndingUnread()
		{
			_game.DungeonModel.DebugEndingUnread();
		}
		public void ResetAll()
		{
			_game.DebugDeleteAllStorage();
			Application.Quit();
		}
		public void ResetTimeAttack()
		{
			_game.DungeonModel.DebugResetAchievedTimeAttack();
		}
		public void UnlockAllEnemyAchievements(bool isUnlockCrystal)
		{
			_game.GalleryModel.DebugUnlockAllEnemyAchievements(isUnlockCrystal);
		}
		public void LockAllEnemyAchievements()
		{
			_game.GalleryModel.DebugLockAllEnemyAchievements();
		}
		/// <summary>
		/// Reuses the achievement unlock with false for the crystal flag and true for its second
		/// argument; UnlockAllEnemyAchievements passes only one argument.
		/// </summary>
		public void TameAllEnemies()
		{
			_game.GalleryModel.DebugUnlockAllEnemyAchievements(false, true);
		}
		public void ReleaseAllEnemies()
		{
			_game.GalleryModel.DebugReleaseAllEnemies();
		}
		public void UnlockCharacter(int characterId)
		{
			_game.CharacterModel.UnlockCharacter(characterId);
		}
		public void UnlockAllDungeons()
		{
			_game.DungeonModel.DebugUnlockAllDungeon();
		}
		public void UnopenedAllGifts()
		{
			_game.HomeModel.DebugUnopenedAllGifts();
		}
		public void UnopenedDungeonRewards()
		{
			_game.DungeonModel.DebugUnopenedDungeonRewards();
		}
		/// <summary>
		/// Hides the banner through the regular unlock call, while ShowAdBanner uses the
		/// Debug-prefixed lock method.
		/// </summary>
		public void HideAdBanner()
		{
			_game.HomeModel.UnlockHideAdBanner();
		}
		public void ShowAdBanner()
		{
			_game.HomeModel.DebugLockHideAdBanner();
		}
		public void ResetTrophy()
		{
			_game.HomeModel.DebugResetIsAcquiredTrophy();
		}
		public void NotPurchasedBoostItem()
		{
			_game.HomeModel.DebugNotPurchasedBoostItem();
		}
		public void ResetWatchedAd()
		{
			_game.ShopModel.ClearWatchedAd();
		}

		/// <summary>
		/// One cached event-args instance, reused for every InfoText change notification.
		/// </summary>
		private static readonly PropertyChangedEventArgs InfoTextProperty = new PropertyChangedEventArgs("InfoText");
		
		private struct NotifyRecord
		{
			public string InfoText;
		}
		/// <summary>
		/// Backing storage for the notifying property; SetProperty receives a ref to the field
		/// inside it.
		/// </summary>
		private NotifyRecord _value;
		public string InfoText
		{
			get { return _value.InfoText; }
			set { SetProperty(ref _value.InfoText, value, InfoTextProperty); }
		}
	}
}
