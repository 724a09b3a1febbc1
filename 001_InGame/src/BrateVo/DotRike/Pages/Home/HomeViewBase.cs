/*
 * Drives the home screen's dialog flows as coroutines and hands the player's final choices back to
 * the page as awaitable tasks. Each protected Show…Async method wraps a private iterator in
 * TaskHelper.StartCoroutine. The iterators mostly build a model through DialogModelFactory, show
 * it through the dialog group, yield until it closes, and branch on the result, often by yielding
 * into another iterator. Outcomes leave through shared fields: dungeon starts, replays and the
 * opening go to _dungeonButtonClicked, finished expeditions go to _expeditionButtonClicked, and a
 * return to startup completes _startUpTcs. Callers read these fields through the Await… methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using GeneratedCommon.Tasks;
using WelneLio;
using WelneLio.Audio;
using WelneLio.UI.Controls;
using BrateVo.DotRike.Dialog;
using BrateVo.DotRike.Game.Children;
using BrateVo.DotRike.Pages.Dungeon;
using BrateVo.DotRike.ResourceModel;
using TaskNavigation.Navigatables.Dialogs;
using UnityEngine;
using UnityEngine.Analytics;
using Object = UnityEngine.Object;

namespace BrateVo.DotRike.Pages.Home
{
	public class HomeViewBase :
		WelneLio.UI.Controls.CommonView,
		IDialogUser,
		IComposite,
		IDramaConsumer,
		IAudioConsumer
	{
		/// <summary>
		/// The base does nothing here. This and the Set… methods below are hooks for derived views,
		/// so calling them on this class has no effect.
		/// </summary>
		public virtual void SetBinding(HomePageModel value, CancellationToken ct)
		{
		}

		public virtual void SetIsNewSellingItem(bool value)
		{
		}

		public virtual void SetIsNewRegisteredEnemy(bool value)
		{
		}

		public virtual void SetIsNewDungeonItem(bool value)
		{
		}

		public virtual void SetGold(int value)
		{
		}

		public virtual void SetRemainingTime(TimeSpan? value)
		{
		}

		public virtual void SetCanAcquisitionBread(bool value)
		{
		}

		public virtual void SetIsBoosting(bool value)
		{
		}

		// ボタンが押されるまで待っていてね

		#region AwaitClickXXX

		protected TaskCompletionSource<Null> _clickRanchTcs = new TaskCompletionSource<Null>();

		/// <summary>
		/// The token is ignored. The task completes only when _clickRanchTcs is set, and this class
		/// never sets it itself.
		/// </summary>
		public Task AwaitClickRanch(CancellationToken ct) => _clickRanchTcs.Task;

		private Subject<DungeonGroupModelParameter> _dungeonButtonClicked = new Subject<DungeonGroupModelParameter>();

		/// <summary>
		/// Subject does not replay earlier values, so a caller must start awaiting before a flow
		/// publishes; a value pushed with no listener is lost.
		/// </summary>
		public Task<DungeonGroupModelParameter> AwaitClickDungeonButton(CancellationToken ct) =>
			_dungeonButtonClicked.ToFirstTask(ct, false);

		private TaskCompletionSource<Null> _startUpTcs = new TaskCompletionSource<Null>();

		/// <summary>
		/// _startUpTcs is completed once, with TrySetResult, by the option menu. After that every
		/// call returns an already completed task.
		/// </summary>
		public Task AwaitStartUp(CancellationToken ct) => _startUpTcs.Task;

		private TaskCompletionSource<AdventureResult> _dungeonReplayButtonClicked =
			new TaskCompletionSource<AdventureResult>();

		/// <summary>
		/// The token is ignored, and nothing in this class completes this source. Replays chosen
		/// from the records flow arrive through AwaitClickDungeonButton instead.
		/// </summary>
		public Task<AdventureResult> AwaitDungeonReplay(CancellationToken ct) =>
			_dungeonReplayButtonClicked.Task;

		#endregion

		#region ダンジョン選択

		/// <summary>
		/// This is the shared result type of the dungeon confirmation, puzzle floor and item
		/// selection dialogs.
		/// </summary>
		public enum SelectDungeonNavigationType
		{
			Back,
			GoForward,
			StoreHouse,
			MyBag,
			CharacterSelection,
		}

		/// <summary>
		/// Back is the first enum member, so default(DungeonSelectionResult) reads as Back with
		/// floor and level 0. A result built through the constructor defaults to floor 1 and level
		/// 1.
		/// </summary>
		public struct DungeonSelectionResult
		{
			public SelectDungeonNavigationType NavigationType { get; }
			public int FloorNumber { get; }
			public int PlayerLevel { get; }

			public DungeonSelectionResult(
				SelectDungeonNavigationType navigationType,
				int floorNumber = 1,
				int playerLevel = 1)
			{
				NavigationType = navigationType;
				FloorNumber = floorNumber;
				PlayerLevel = playerLevel;
			}
		}

		protected Task ShowDungeonSelectionDialogAsync(HomePageModel model, CancellationToken ct)
		{
			return TaskHelper.StartCoroutine(ShowDungeonSelectionDialogIterator(model, ct));
		}

		/// <summary>
		/// This is a two-stage loop keyed on dungeonMaster. When it is null the dungeon list is
		/// shown; otherwise the confirmation for that dungeon is shown. Back clears it and returns
		/// to the list. Bag, storehouse and character steps keep it, so the same confirmation
		/// reopens afterwards. The loop ends on cancellation, when the list is dismissed, or after
		/// GoForward publishes a start.
		/// </summary>
		private IEnumerator ShowDungeonSelectionDialogIterator(HomePageModel model, CancellationToken ct)
		{
			DungeonMaster dungeonMaster = null;
			// This is a local copy. Picking a character below changes only this flow's choice, and
			// that choice is what later confirmations and the start use.
			var characterId = model.LatestSelectedCharacterMaster.Id; // キャラが選択状態にあるかどうかで分岐する

			while (!ct.IsCancellationRequested)
			{
				// ひとつもダンジョンが選択されていないときダンジョン選択ダイアログを表示する
				if (dungeonMaster == null)
				{
					var dungeonSelectionModel = this.GetDataBagValue<DialogModelFactory>().CreateDungeonSelection();
					var dialog = this.GetDialogGroup().ShowAsync<DungeonMaster>(dungeonSelectionModel, ct);
					yield return dialog;

					if (dialog.Result == null)
						yield break; //キャンセルされたのでメインページに戻る

					dungeonMaster = dialog.Result;
				}
				else
				{
					// もしブーストエリアが選択されているのにダンジョンがブーストエリアに入られない場合は、確認ダイアログを表示する
					if (model.HomeModel.IsBoosting.Item == true && dungeonMaster.BoostAbility == null)
					{
						// This check runs on every pass through the confirmation stage, so
						// returning from the bag asks again. Answering No drops the dungeon and
						// reopens the list.
						var dialogBoost = this.GetDialogGroup().ShowAsync(TermDefinition.HomeView.ConfirmBoostInvalid,
							CommonDialogMode.NoAndYes);
						yield return dialogBoost;

						if (dialogBoost.Result == false)
						{
							dungeonMaster = null;
							continue;
						}
					}

					if (dungeonMaster.IsPuzzle)
					{
						var model0 = this.GetDataBagValue<DialogModelFactory>()
							.CreatePuzzleFloorSelection(dungeonMaster.Id);

						var dialog = this.GetDialogGroup().ShowAsync<DungeonSelectionResult>(model0, ct);
						yield return dialog;

						// Results with no matching case, such as StoreHouse or CharacterSelection,
						// simply loop and show the floor selection again.
						switch (dialog.Result.NavigationType)
						{
							case SelectDungeonNavigationType.Back:
							{
								dungeonMaster = null;
								break;
							}
							// A puzzle start ignores the selected character. It uses the dungeon
							// model's tutorial character, the chosen floor and a fixed player
							// level of 1.
							case SelectDungeonNavigationType.GoForward:
							{
								//キャラが選択状態の場合
								_dungeonButtonClicked.OnNext(
									new DungeonGroupModelParameter(dungeonMaster.Id,
											model.DungeonModel.TutorialCharacterMasterId,
											dialog.Result.FloorNumber,
											1));
								yield break;
							}
							case SelectDungeonNavigationType.MyBag:
							{
								// Yields the nested iterator so the bag dialog closes before the
								// floor selection is shown again.
								yield return ShowItemSelectionDialogIterator(ItemStorageType.MyBag, characterId,
									ct);
								break;
							}
						}
					}
					else
					{
						var model0 = this.GetDataBagValue<DialogModelFactory>()
							.CreateDungeonConfirmation(dungeonMaster.Id, characterId);

						var dialog = this.GetDialogGroup().ShowAsync<DungeonSelectionResult>(model0, ct);
						yield return dialog;

						switch (dialog.Result.NavigationType)
						{
							case SelectDungeonNavigationType.Back:
							{
								dungeonMaster = null;
								break;
							}
							// Publishes the start with the flow's current character, plus the
							// floor and level chosen in the confirmation. The iterator then ends,
							// and the page receives the parameter through AwaitClickDungeonButton.
							case SelectDungeonNavigationType.GoForward:
							{
								//キャラが選択状態の場合
								_dungeonButtonClicked.OnNext(
									new DungeonGroupModelParameter(dungeonMaster.Id,
											characterId,
											 dialog.Result.FloorNumber,
											 dialog.Result.PlayerLevel));
								yield break;
							}
							case SelectDungeonNavigationType.StoreHouse:
							{
								yield return ShowItemSelectionDialogIterator(ItemStorageType.Storehouse, null, ct);
								break;
							}
							case SelectDungeonNavigationType.MyBag:
							{
								yield return ShowItemSelectionDialogIterator(ItemStorageType.MyBag, characterId,
									ct);
								break;
							}

							case SelectDungeonNavigationType.CharacterSelection:
							{
								var characterSelectionTask =
									CharacterSelectionAsync(dungeonMaster.Id, characterId, ct);
								yield return characterSelectionTask;

								// A null result, from Back or dismissal, keeps the previous
								// character. For example, with character 3 selected, picking 5
								// makes later confirmations and the start use 5.
								if (characterSelectionTask.Result != null)
								{
									characterId = characterSelectionTask.Result.Value;
								}

								break;
							}
						}
					}
				}
			}
		}

		#endregion ダンジョン選択

		#region アイテム選択

		protected Task ShowItemSelectionDialogAsync(ItemStorageType type, int? selectedCharacterMasterId,
			CancellationToken ct)
		{
			return TaskHelper.StartCoroutine(ShowItemSelectionDialogIterator(type, selectedCharacterMasterId, ct));
		}

		/// <summary>
		/// The dialog's SelectDungeonNavigationType result is not read. Callers only wait for the
		/// dialog to close.
		/// </summary>
		private IEnumerator ShowItemSelectionDialogIterator(
			ItemStorageType type,
			int? selectedCharacterMasterId,
			CancellationToken ct)
		{
			var model0 = this.GetDataBagValue<DialogModelFactory>()
				.CreateHomeItemSelection(type, selectedCharacterMasterId);
			yield return this.GetDialogGroup().ShowAsync<SelectDungeonNavigationType>(model0, ct);
		}

		#endregion アイテム選択

		#region キャラ選択

		public enum CharacterSelectionNavigationType
		{
			Back,
			Changed,
			Medal,
		}

		/// <summary>
		/// Instances come only from the three factories because the setters are private. Close
		/// leaves CharacterId at 0.
		/// </summary>
		public class CharacterSelectionResult
		{
			public CharacterSelectionNavigationType NavigationType { get; private set; }
			public int CharacterId { get; private set; }

			public static CharacterSelectionResult Close()
			{
				return new CharacterSelectionResult
				{
					NavigationType = CharacterSelectionNavigationType.Back,
				};
			}

			public static CharacterSelectionResult MedalShop(int characterId)
			{
				return new CharacterSelectionResult
				{
					NavigationType = CharacterSelectionNavigationType.Medal,
					CharacterId = characterId
				};
			}

			public static CharacterSelectionResult ChangeCharacter(int characterId)
			{
				return new CharacterSelectionResult
				{
					NavigationType = CharacterSelectionNavigationType.Changed,
					CharacterId = characterId
				};
			}
		}

		public Task<int?> CharacterSelectionAsync(int? dungeonId, int characterId, CancellationToken ct)
		{
			return TaskHelper.StartCoroutine<int?>(c => CharacterSelectionIterator(c, dungeonId, characterId, ct));
		}

		/// <summary>
		/// characterId stays the one in use when the dialog opens, and selectedCharacterId tracks
		/// the highlight. A Medal result moves the highlight, shows headgear selection for that
		/// character, then reopens this dialog. For example, start with 3, choose Medal on 5: after
		/// headgear, the dialog reopens with (dungeonId, 3, 5), and a Changed on 5 reports 5. A
		/// null or Back result reports null.
		/// </summary>
		public IEnumerator CharacterSelectionIterator(Action<int?> setResult, int? dungeonId, int characterId,
			CancellationToken ct)
		{
			//このメソッド内部で選択する一時的なキャラのパーティIDを作る
			var selectedCharacterId = characterId;

			while (!ct.IsCancellationRequested)
			{
				var model0 = this.GetDataBagValue<DialogModelFactory>()
					.CreateCharacterSelection(dungeonId, characterId, selectedCharacterId);

				var t = this.GetDialogGroup().ShowAsync<CharacterSelectionResult>(model0, ct);
				yield return t;

				if (t.Result == null)
				{
					setResult(null);
					yield break;
				}

				if (t.Result.NavigationType == CharacterSelectionNavigationType.Changed)
				{
					setResult(t.Result.CharacterId);
					yield break;
				}

				if (t.Result.NavigationType == CharacterSelectionNavigationType.Back)
				{
					setResult(null);
					yield break;
				}

				// Any result other than Changed or Back, in practice Medal, reaches this point.
				selectedCharacterId = t.Result.CharacterId;

				var dm = this.GetDataBagValue<DialogModelFactory>()
					.CreateHeadgearSelection(selectedCharacterId);
				yield return this.GetDialogGroup().ShowAsync(dm);
			}
		}

		#endregion キャラ選択

		#region ショップ

		public enum ShopNavigationType
		{
			Back,
			MyBag,
			MedalShop,
			Medal
		}

		protected Task ShowShopDialogAsync(HomePageModel model, CancellationToken ct)
		{
			return TaskHelper.StartCoroutine(ShowShopDialogIterator(model, ct));
		}

		/// <summary>
		/// Gallery rewards are checked after every shop exit, including after the bag or the medal
		/// shop.
		/// </summary>
		private IEnumerator ShowShopDialogIterator(HomePageModel model, CancellationToken ct)
		{
			var characterMasterId = model.LatestSelectedCharacterMaster.Id;
			var m = this.GetDataBagValue<DialogModelFactory>().CreateShop(characterMasterId);
			var t = this.GetDialogGroup().ShowAsync<ShopNavigationType>(m, ct);
			yield return t;

			if (t.Result == ShopNavigationType.MyBag)
			{
				yield return ShowItemSelectionDialogIterator(ItemStorageType.MyBag, characterMasterId, ct);
			}
			else if (t.Result == ShopNavigationType.MedalShop)
			{
				yield return ShowMedalShopDialogIterator(model, ct);
			}

			yield return ShowGalleryRewardAsync(model, ct);
		}

		/// <summary>
		/// This method and ShowMedalDialogIterator call each other. Each switch between medal shop
		/// and medal detail nests one more iterator until the player picks another exit.
		/// </summary>
		private IEnumerator ShowMedalShopDialogIterator(HomePageModel model, CancellationToken ct)
		{
			var characterId = model.LatestSelectedCharacterMaster.Id;
			var master = this.GetDataBagValue<DialogModelFactory>().CreateMedalShop(characterId);

			var t = this.GetDialogGroup().ShowAsync<ShopNavigationType>(master, ct);
			yield return t;

			if (t.Result == ShopNavigationType.Medal)
			{
				yield return ShowMedalDialogIterator(model,ct);
			}
		}

		protected IEnumerator ShowMedalDialogIterator(HomePageModel model, CancellationToken ct)
		{
			var master = this.GetDataBagValue<DialogModelFactory>().CreateMedalDetail();
			var t = this.GetDialogGroup().ShowAsync<ShopNavigationType>(master, ct);
			yield return t;

			if (t.Result == ShopNavigationType.MedalShop)
			{
				yield return ShowMedalShopDialogIterator(model, ct);
			}
		}

		#endregion ショップ

		#region 番犬所

		public Task<ExpeditionResult> AwaitExpeditionFinished(CancellationToken ct) =>
			_expeditionButtonClicked.ToFirstTask(ct, false);

		private Subject<ExpeditionResult> _expeditionButtonClicked = new Subject<ExpeditionResult>();

		protected Task ShowExpeditionSelectionDialogAsync(HomePageModel model, CancellationToken ct)
		{
			return TaskHelper.StartCoroutine(ShowExpeditionSelectionDialogIterator(model, ct));
		}

		/// <summary>
		/// The while loop repeats only through the continue after a ticket shortfall; every other
		/// path reaches the final break or a yield break. For example, with 2 tickets and an
		/// expedition needing 3, the shortfall dialog shows, then the selection list reopens.
		/// </summary>
		private IEnumerator ShowExpeditionSelectionDialogIterator(HomePageModel model, CancellationToken ct)
		{
			while (true)
			{
				// 番犬所の追加が可能かルールに基づいてチェック
				var currentExpedition = model.CurrentExpedition;

				// A null CurrentExpedition means none is running, so a new one can be chosen.
				// Otherwise the running one is either finished or shown.
				if (currentExpedition == null)
				{
					// 倉庫に入りきらない状態
					if (model.StorehouseIsFull())
					{
						// The second button opens the storehouse so items can be sorted. Either
						// way the flow ends without starting an expedition.
						string[] buttons = {TermDefinition.Common.Close, TermDefinition.DungeonConfirmationDialog.SortItems};
						var dialog = this.GetDialogGroup().ShowAsync(TermDefinition.HomePage.ExpeditionStorehouseIsFull,
							CommonDialogMode.NoAndYes, buttons: buttons);
						yield return dialog;
						if (dialog.Result)
						{
							yield return ShowItemSelectionDialogIterator(ItemStorageType.Storehouse, null, ct);
						}

						yield break;
					}

					var m = this.GetDataBagValue<DialogModelFactory>().CreateExpeditionSelection();
					var dialog0 = this.GetDialogGroup().ShowAsync<ExpeditionMaster>(m, ct);
					yield return dialog0;
					var em = dialog0.Result;

					if (em == null)
					{
						yield break;
					}

					if (model.ExpeditionTicket < em.RequiredTicketCount)
					{
						yield return LackTicketIterator(model, em);
						continue;
					}

					//パトロール時間が正しいか確認
					if (!ConfirmTime(model))
					{
						// ConfirmTime has already shown its notice, so the expedition is not
						// started.
						yield break;
					}

					// A null return from StartExpedition is handled the same way as too few
					// tickets, but the flow ends here instead of reopening the list.
					currentExpedition = model.StartExpedition(em.Id);
					if (currentExpedition == null)
					{
						yield return LackTicketIterator(model, em);
						yield break;
					}
						// パトロールの出発時の音声再生
					this.Play(SoundEffects.ExpeditionStart);

					// The notification is scheduled only if push notifications are enabled.
					// FinishExpedition cancels it regardless.
					if (model.OptionModel.UsePushNotifications)
					{
						this.GetDataBagValue<LocalNotificationController>().Schedule(currentExpedition);
					}

					// A newly started expedition goes straight to its progress dialog.
					yield return TaskHelper.StartCoroutine(OnExpeditionIterator(model, currentExpedition, ct));
				}
				else
				{
					// The comparison is strict, so a remaining time of exactly zero still shows
					// the progress dialog rather than finishing.
					if (currentExpedition.RemainingTime < TimeSpan.Zero)
					{
						if (ConfirmTime(model))
						{
							var result = FinishExpedition(model, currentExpedition, null);
							_expeditionButtonClicked.OnNext(result);
						}
					}
					else
					{
						yield return TaskHelper.StartCoroutine(OnExpeditionIterator(model, currentExpedition, ct));
					}
				}

				break;
			}
		}

		/// <summary>
		/// The message is formatted with the held and required counts, for example 2 and 3. The Yes
		/// button opens the ticket shop.
		/// </summary>
		private IEnumerator LackTicketIterator(HomePageModel model, ExpeditionMaster expeditionMaster)
		{
			string[] buttons =
			{
				TermDefinition.Common.Close,
				TermDefinition.Common.BuyInAppPurchases
			};

			var dialogTask = this.GetDialogGroup().ShowAsync(
				string.Format(TermDefinition.HomePage.LackTicketFormat, model.ExpeditionTicket,
					expeditionMaster.RequiredTicketCount),
				CommonDialogMode.NoAndYes, buttons: buttons);
			yield return dialogTask;

			if (dialogTask.Result)
			{
				var model0 = this.GetDataBagValue<DialogModelFactory>().CreateTicketShop();
				yield return this.GetDialogGroup().ShowAsync(model0);
			}
		}


		/// <summary>
		/// A true dialog result asks for instant completion. The method checks the model's
		/// allowance, then requires a rewarded ad, and it finishes early only when the ad task
		/// reports true, passing the date the model supplied.
		/// </summary>
		private IEnumerator OnExpeditionIterator(HomePageModel model, CurrentExpedition currentExpedition,
			CancellationToken ct)
		{
			var m = this.GetDataBagValue<DialogModelFactory>().CreateExpeditionProgress(currentExpedition);
			var dialogTask = this.GetDialogGroup().ShowAsync<bool>(m);
			yield return dialogTask;

			if (dialogTask.Result)
			{
				DateTimeOffset instantlyDate;
				var canComplete = model.TryGetExpeditionCompleteInstantlyDate(out instantlyDate);

				if (!canComplete)
				{
					yield return this.GetDialogGroup().ShowAsync(
						TermDefinition.HomePage.CompleteInstantlyAvailableLimit);
				}
				else
				{
					var am = this.GetDataBagValue<AdManager>();
					var showMovieTask =
						am.ShowMovieRewardAsync(AdManager.AdType.ExpeditionCompleteInstantly,
							TermDefinition.HomePage.AdSoldOutCompleteInstantlyFormat, ct);
					yield return showMovieTask;
					if (showMovieTask.Result)
					{
						var result = FinishExpedition(model, currentExpedition, instantlyDate);
						_expeditionButtonClicked.OnNext(result);
					}
				}
			}
		}

		/// <summary>
		/// instantlyDate is null for a normal finish and set for an ad-driven early finish. The
		/// analytics event name ends with the master id, for example "FinishExpedition 12".
		/// </summary>
		private ExpeditionResult FinishExpedition(
			HomePageModel model,
			CurrentExpedition currentExpedition,
			DateTimeOffset? instantlyDate)
		{
			var result = model.FinishExpedition(instantlyDate);
			this.GetDataBagValue<LocalNotificationController>().Cancel(currentExpedition);
			Analytics.CustomEvent("FinishExpedition " + currentExpedition.ExpeditionMasterId);
			return result;
		}


		/// <summary>
		/// model.ConfirmTime is tri-state. Null means the server time check failed, false means the
		/// device clock is wrong, and true allows the caller to continue. The notices are not
		/// awaited, so this returns false before the player closes them.
		/// </summary>
		private bool ConfirmTime(HomePageModel model)
		{
			var result = model.ConfirmTime();
			if (result == null)
			{
				this.GetDialogGroup()
					.ShowAsync(TermDefinition.Common.Notice, TermDefinition.HomePage.ConfirmServerTimeFailedMessage)
					.FireAndForget();
				return false;
			}

			if (result == false)
			{
				this.GetDialogGroup()
					.ShowAsync(TermDefinition.Common.Warning, TermDefinition.HomePage.ClientTimeIncorrectMessage)
					.FireAndForget();
				return false;
			}

			return true;
		}
		#endregion 番犬所

		#region 冒険記録

		protected Task ShowMemoriesDialogAsync(HomePageModel model, CancellationToken ct)
		{
			return TaskHelper.StartCoroutine(ShowMemoriesDialogIterator(model, ct));
		}

		private IEnumerator ShowMemoriesDialogIterator(HomePageModel model, CancellationToken ct)
		{
			if (!ct.IsCancellationRequested)
			{
				var dmf = this.GetDataBagValue<DialogModelFactory>();
				var dg = this.GetDialogGroup();
				var d = dmf.CreateMemories();
				var memoriesTask = dg.ShowAsync<MemoriesDialogResult>(d, ct);
				yield return memoriesTask;

				// Results not listed, including a dismissal, end the flow through the default
				// case.
				switch (memoriesTask.Result)
				{
					case MemoriesDialogResult.EnemyGallery:
					case MemoriesDialogResult.ItemGallery:
					case MemoriesDialogResult.EquipmentGallery:
					{
						GalleryMasterType type;
						// The outer case labels allow only the three gallery results here. The
						// default throw guards the mapping to GalleryMasterType.
						switch (memoriesTask.Result)
						{
							case MemoriesDialogResult.EnemyGallery:
								type = GalleryMasterType.Enemy;
								break;
							case MemoriesDialogResult.ItemGallery:
								type = GalleryMasterType.Item;
								break;
							case MemoriesDialogResult.EquipmentGallery:
								type = GalleryMasterType.Equipment;
								break;
							default: throw new InvalidOperationException();
						}

						var dm0 = dmf.CreateGallerySelection(type, null);
						yield return dg.ShowAsync(dm0, ct);
						break;
					}
					case MemoriesDialogResult.History:
					{
						var dm0 = dmf.CreateAdventureResultSelection();
						// The setter callback c receives whether a replay started. This flow
						// discards that value.
						yield return TaskHelper.StartCoroutine<bool>(c => ShowRankingSelectionDialogIterator(c, dm0, model, ct));
						break;
					}
					case MemoriesDialogResult.Achievements:
					{
						var sc = this.GetDataBagValue<SocialController>();
						// The social UIs are opened without waiting, so the flow ends right away.
						sc.ShowAchievementsUI();
						break;
					}
					case MemoriesDialogResult.Leaderboards:
					{
						var sc = this.GetDataBagValue<SocialController>();
						sc.ShowLeaderboardUI();
						break;
					}
					case MemoriesDialogResult.BattleRecord:
					{
						var dm0 = dmf.CreatePlayRecord();
						yield return dg.ShowAsync(dm0);
						break;
					}
					case MemoriesDialogResult.Ranking:
					{
						yield return TaskHelper.StartCoroutine<bool>(c => ShowRankingDungeonSelectionDialogIterator(c, model, true, ct));
						break;
					}
					default:
					{
						yield break;
					}
				}
			}
		}

		/// <summary>
		/// Alternates between a dungeon list and that dungeon's adventure records. Dismissing the
		/// list reports false. A started replay reports true and stops; a failed or dismissed
		/// record selection returns to the list.
		/// </summary>
		private IEnumerator ShowRankingDungeonSelectionDialogIterator(Action<bool> setResult, HomePageModel model,
			bool isHistory, CancellationToken ct)
		{
			while (!ct.IsCancellationRequested)
			{
				var dmf = this.GetDataBagValue<DialogModelFactory>();
				var dg = this.GetDialogGroup();
				var dm1 = dmf.CreateRankingSelection();
				var t1 = dg.ShowAsync<int?>(dm1, ct);
				yield return t1;

				if (t1.Result == null)
				{
					setResult(false);
					break;
				}

				var dm2 = dmf.CreateAdventureResultSelection(t1.Result.Value, null);

				var t2 = TaskHelper.StartCoroutine<bool>(c => ShowRankingSelectionDialogIterator(c, dm2, model, ct));
				yield return t2;
				if (t2.Result)
				{
					setResult(true);
					break;
				}
			}
		}

		/// <summary>
		/// A record is replayed only if it validates against the dungeon model. It is then
		/// published on _dungeonButtonClicked, the same channel as normal dungeon starts. Otherwise
		/// the error message is shown and false is reported.
		/// </summary>
		private IEnumerator ShowRankingSelectionDialogIterator(Action<bool> setResult, AdventureResultSelectionDialogModel dm, HomePageModel model, CancellationToken ct)
		{
			var dg = this.GetDialogGroup();
			var t2 = dg.ShowAsync<AdventureResult>(dm, ct);
			yield return t2;
			if (t2.Result == null)
			{
				setResult(false);
				yield break;
			}
			var r = t2.Result;
			var check = ReplayDataFileValidationChecker.Validate(r, model.DungeonModel);
			if (check.Ok)
			{
				_dungeonButtonClicked.OnNext(new DungeonGroupModelParameter(r));
				setResult(true);
			}
			else
			{
				yield return dg.ShowAsync(check.ErrorMessage);
				setResult(false);
			}
		}
		#endregion 冒険記録

		
		protected Task ShowOptionMenuDialogAsync(CancellationToken ct)
		{
			return TaskHelper.StartCoroutine(ShowOptionMenuDialogIterator(ct));
		}

		/// <summary>
		/// Only BackStartup and Opening have effects; other results just close the menu. The token
		/// is not passed to this dialog.
		/// </summary>
		private IEnumerator ShowOptionMenuDialogIterator(CancellationToken ct)
		{
			var m = this.GetDataBagValue<DialogModelFactory>().CreateOptionMenu();
			var dialog = this.GetDialogGroup().ShowAsync<OptionMenuDialogResult>(m);
			yield return dialog;

			switch (dialog.Result)
			{
				case OptionMenuDialogResult.BackStartup:
					_startUpTcs.TrySetResult(null);
					break;
				case OptionMenuDialogResult.Opening:
					_dungeonButtonClicked.OnNext(new DungeonGroupModelParameter(DungeonGroupModel.ExecMode.Opening));
					break;
			}
		}
		
		
		protected Task ShowAcquiredBreadDialogAsync(HomePageModel model, CancellationToken ct)
		{
			return TaskHelper.StartCoroutine(ShowAcquiredBreadDialogIterator(model, ct));
		}

		/// <summary>
		/// The first part only plays story content. Help 2007 takes precedence over the fairy gift
		/// drama when bread is available; otherwise a hint drama plays if one is pending. Bread is
		/// then granted only if the bag has room. When the bag is full the message is shown and the
		/// bread is not added.
		/// </summary>
		private IEnumerator ShowAcquiredBreadDialogIterator(HomePageModel model, CancellationToken ct)
		{
			var hm = model.HomeModel;
			if (model.CanAcquisitionBread)
			{
				var hm0 = this.GetDataBagValue<HelpManager>();
				if (hm0.ExistsHelp(2007))
				{
					yield return hm0.PlayHelpAsync(2007);
				}
				else
				{
					var id = hm.NextGiftFromFairyDramaId();
					if (id != null)
					{
						yield return this.PlayDrama(DramaCategory.HomePageFairyBreadGift, id.Value);
					}
				}
			}
			else
			{
				var id = hm.NextHintDramaId();
				if (id != null)
				{
					yield return this.PlayDrama(DramaCategory.HomePageEsuna, id.Value);
				}
			}

			if (model.CanAcquisitionBread)
			{
				if (model.IsBaggageFull)
				{
					yield return this.GetDialogGroup().ShowAsync(TermDefinition.ShopDialog.BaggageIsFull);
					yield break;
				}

				model.AddBread();

				var m = this.GetDataBagValue<DialogModelFactory>().CreateGotBread(model.BreadItem);
				yield return this.GetDialogGroup().ShowAsync(m, ct);
				yield return ShowGalleryRewardAsync(model, ct);
			}
		}

		/// <summary>
		/// The ad banner stays hidden for the whole trophy flow and is shown again when it ends.
		/// With no AdManager in the data bag, banners are left alone.
		/// </summary>
		protected Task ShowTrophyAsync(HomePageModel model, CancellationToken ct)
		{
			var trophyTask = TaskHelper.StartCoroutine(ShowTrophyIterator(model, ct));
			var adManager = this.GetDataBagValue<AdManager>();
			if (adManager != null)
			{
				adManager.HideAdBanner();
				trophyTask.Then(r =>
				{
					adManager.ShowAdBanner();
				});
			}

			return trophyTask;
		}

		/// <summary>
		/// The title music replaces the current BGM after a half-second fade. That fade is not
		/// awaited, so the dialogs start while it runs. The credits play only while the trophy
		/// drama is still unread, and they are then marked read. After the drama the BGM captured
		/// at the start is restored.
		/// </summary>
		protected IEnumerator ShowTrophyIterator(HomePageModel model, CancellationToken ct)
		{
			var category = DramaCategory.Trophy;
			var id = 1;

			var currentBgm = this.GetCurrentBgm();
			this.FadeOut(AudioCategories.Bgm, TimeSpan.FromSeconds(0.5))
				.Then(_ =>
					{
						this.Stop(AudioCategories.Bgm);
						this.Play(Musics.BgmTitle);
					},
					this);

			if (model.ReadDramaModel.IsUnread(category, id, 0))
			{
				var m = this.GetDataBagValue<DialogModelFactory>().CreateCreditTitle(true);
				yield return this.GetDialogGroup().ShowAsync(m, ct);
				model.ReadDramaModel.SetDramaAsRead(category, id, 0);
			}

			yield return this.PlayDrama(category, id);
			this.FadeOut(AudioCategories.Bgm)
				.Then(_1 =>
					{
						this.Stop(AudioCategories.Bgm);
						this.Play(currentBgm);
					},
					this);
		}

		public Task ShowGalleryRewardAsync(HomePageModel model, CancellationToken ct)
		{
			return TaskHelper.StartCoroutine(ShowGalleryRewardIterator(model, ct));
		}

		/// <summary>
		/// The pending rewards are copied first so the loop does not enumerate a sequence that
		/// OpenGalleryReward may change. Each reward is marked opened only after its dialog closes.
		/// </summary>
		private IEnumerator ShowGalleryRewardIterator(HomePageModel model, CancellationToken ct)
		{
			foreach (var reward in model.GalleryModel.GetGalleryRewards().ToArray())
			{
				var m = this.GetDataBagValue<DialogModelFactory>().CreateOneTimeGiftItem(reward.GiftMaster);
				yield return this.GetDialogGroup().ShowAsync(m, ct);
				model.GalleryModel.OpenGalleryReward(reward.GiftMaster.Id);
			}
		}
	}
}
