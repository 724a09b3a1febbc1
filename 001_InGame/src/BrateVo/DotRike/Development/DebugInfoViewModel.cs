/*
 * Supplies the debug overlay's state: which parts of the status text to show, whether the debug
 * button and log panel are visible, and the latest captured log line. Toggles are stored as
 * "True"/"False" strings in a key-value store under the Development/DebugInfo folders. The public
 * Is* properties read and write that store directly, while Invalidate copies the stored values
 * into the private fields that Text and ShowDebugButton use, so a write through an Is* property
 * reaches the overlay only after Invalidate runs. ShowLog and Log exist only in memory and raise
 * change notifications for the view.
 */
using GeneratedCommon.Data;
using WelneLio.Storage;
using BrateVo.DotRike.Game;
using UnityEngine.Profiling;
using System.ComponentModel;
namespace BrateVo.DotRike.Development
{
	public class DebugInfoViewModel : BindableBase
	{
		private const string DevelopmentKey = "Development";
		private const string DebugInfoKey = "DebugInfo";

		/// <summary>
		/// Rebuilt on every get from the cached flags. For example, the FPS text is followed by "
		/// Total 120/256(&lt;color=lime&gt;46.9%&lt;/color&gt;)" and then the build number.
		/// </summary>
		public string Text
		{
			get
			{
				string text = "";
				if (_isFps)
				{
					text += _fps.GetFps();
				}
				if (_isMemoryUsage)
				{
					text += GetMemoryUsage();
				}
				if (_isBuildNumber)
				{
					text += GetBuildNumber();
				}

				return text;
			}
		}
		public DebugInfoViewModel(GameModel game, WelneLio.Storage.IStorage storage, FramePerSecond fps)
		{
			_game = game;
			_fps = fps;
			// The nested Development and DebugInfo folders keep these keys apart from other stored
			// data.
			_storage = new LocalFolderKeyValueStorage(storage.OpenFolder(DevelopmentKey).OpenFolder(DebugInfoKey));
			Invalidate();
		}
		public DebugInfoDialogModel GetDebugInfoDialogModel()
		{
			return new DebugInfoDialogModel(_game, this);
		}
		/// <summary>
		/// Reads all four flags with false as the default; GetStorageValue writes False back for
		/// any entry that is missing or unparseable.
		/// </summary>
		public void Invalidate()
		{
			var defalutValue = false;
			_isFps = GetStorageValue("IsFps", defalutValue);
			_isMemoryUsage = GetStorageValue("IsMemoryUsage", defalutValue);
			_isBuildNumber = GetStorageValue("IsBuildNumber", defalutValue);
			ShowDebugButton = GetStorageValue("ShowDebugButton", defalutValue);
		}
		private string GetMemoryUsage()
		{
			string info = " ";
			// Integer division turns bytes into whole mebibytes, so 1,500,000 bytes shows as 1.
			int unit = 1048576;

			var allocated = Profiler.GetTotalAllocatedMemoryLong();
			var total = Profiler.GetTotalReservedMemoryLong();

			info += " Total " + allocated / unit + "/" + total / unit + "(" + GetUseRate(allocated, total) + ")";

			return info;
		}
		private string GetUseRate(long used, long total)
		{
			// Share of reserved memory in use. For example, 120 MB of 256 MB gives 46.875, which
			// is printed as 46.9.
			double text = 100d * used / total;

			string color = "<color=cyan>";
			if (text < 50)
			{
				color = "<color=lime>";
			}
			else if (text < 25)
			{
				color = "<color=yellow>";
			}
			else if (text < 10)
			{
				color = "<color=red>";
			}
			return color + text.ToString("0.0") + "%</color>";
		}
		private string GetBuildNumber()
		{
			// Fetched on the first call and cached with a leading space.
			if (string.IsNullOrEmpty(_buildNumber))
			{
				_buildNumber = " " + BuildNumber.GetBuildNumber();
			}
			return _buildNumber;
		}
		private bool GetStorageValue(string key, bool defaultValue)
		{
			bool result = false;
			var text = _storage.Read(key);

			// Unlike GetBoolFromStorage, this writes the default back to the store when the value
			// is missing or not a valid bool.
			if (text == null || !bool.TryParse(text, out result))
			{
				result = defaultValue;
				SetStorageValue(key, result);
			}
			return result;
		}
		private void SetStorageValue(string key, bool value)
		{
			_storage.Write(key, value.ToString());
		}

		private GameModel _game = null;
		private FramePerSecond _fps = null;
		private static readonly PropertyChangedEventArgs ShowDebugButtonProperty = new PropertyChangedEventArgs("ShowDebugButton");
		private static readonly PropertyChangedEventArgs ShowLogProperty = new PropertyChangedEventArgs("ShowLog");
		private static readonly PropertyChangedEventArgs LogProperty = new PropertyChangedEventArgs("Log");
		private IKeyValueStorage _storage = null;
		private bool _isFps = false;
		private bool _isMemoryUsage = false;
		private bool _isBuildNumber = false;
		private string _buildNumber = "";

		/// <summary>
		/// Uses the ShowDebugButton key, so this flag and ShowDebugButton share one stored value;
		/// ShowDebugButton itself changes only when Invalidate rereads it.
		/// </summary>
		public bool IsDebug
		{
			get { return GetBoolFromStorage("ShowDebugButton"); }
			set { SetBoolToStorage("ShowDebugButton", value); }
		}
		public bool IsFps
		{
			get { return GetBoolFromStorage("IsFps"); }
			set { SetBoolToStorage("IsFps", value); }
		}
		public bool IsMemoryUsage
		{
			get { return GetBoolFromStorage("IsMemoryUsage"); }
			set { SetBoolToStorage("IsMemoryUsage", value); }
		}
		public bool IsBuildNumber
		{
			get { return GetBoolFromStorage("IsBuildNumber"); }
			set { SetBoolToStorage("IsBuildNumber", value); }
		}

		/// <summary>
		/// A missing or invalid value reads as false and the store is left untouched.
		/// </summary>
		private bool GetBoolFromStorage(string key)
		{
			bool result = false;
			var text = _storage.Read(key);

			if (text == null || !bool.TryParse(text, out result))
			{
				result = false;
			}
			return result;
		}
		/// <summary>
		/// Returns null rather than 0 for a missing or non-numeric value, so callers can tell an
		/// absent value from zero.
		/// </summary>
		private int? GetIntFromStorage(string key)
		{
			int result = 0;
			var text = _storage.Read(key);

			if (text == null || !int.TryParse(text, out result))
			{
				return default(int?);
			}
			return result;
		}
		private void SetBoolToStorage(string key, bool value)
		{
			_storage.Write(key, value.ToString());
		}
		private void SetIntToStorage(string key, int value)
		{
			_storage.Write(key, value.ToString());
		}

		private struct NotifyRecord
		{
			public bool ShowDebugButton;
			public bool ShowLog;
			public string Log;
		}
		private NotifyRecord _value;
		/// <summary>
		/// Set from storage by Invalidate; the notification raised through SetProperty makes the
		/// view show or hide its button.
		/// </summary>
		public bool ShowDebugButton
		{
			get { return _value.ShowDebugButton; }
			set { SetProperty(ref _value.ShowDebugButton, value, ShowDebugButtonProperty); }
		}
		/// <summary>
		/// Not persisted; the dialog's ShowLog toggle sets it at the same time as it subscribes to
		/// Unity's log event.
		/// </summary>
		public bool ShowLog
		{
			get { return _value.ShowLog; }
			set { SetProperty(ref _value.ShowLog, value, ShowLogProperty); }
		}
		/// <summary>
		/// Overwritten by each captured message; the view appends every notified value to its
		/// panel.
		/// </summary>
		public string Log
		{
			get { return _value.Log; }
			set { SetProperty(ref _value.Log, value, LogProperty); }
		}
	}
}
