/*
 * Runs a Drama through a DramaPlayer whose Scene is drawn by the serialized SceneView, with
 * element views created by the ElementViewSource. A libretto can first be converted to a Drama
 * using this component's rect size. Each Play routes the player's waits to OnWait, which turns
 * clicks, gamepad buttons or cancellation into the result the player is waiting for. Play can also
 * add a skip button that cancels playback. Every subscription made for one play goes into a single
 * CompositeDisposable, which is released when the player's task ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using GeneratedCommon.Tasks;
using BrateVo.Drama;
using BrateVo.Drama.Player;
using BrateVo.Drama.ViewModels;
using BrateVo.Drama.Views.Unity;
using BrateVo.DotRike;
using BrateVo.DotRike.UI;
using WelneLio.Audio;
using WelneLio.Resource;
using WelneLio.UI.Controls;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using ObservableExtensions = WelneLio.ObservableExtensions;
using ResourceModel = BrateVo.DotRike.ResourceModel;

namespace InGame
{
	/// <summary>
	/// ドラマ再生機能
	/// 構成要素は、DramaPlayer、SceneView、SceneView直下のElementViewSource
	/// </summary>
	public class DramaView : MonoBehaviour
	{
		[SerializeField] private SceneView _sceneView = null;
		[SerializeField] private ElementViewSource _elementViewSource = null;
		[SerializeField] private ObservableEventTrigger _eventTrigger = null;

		private CommonButton _skipButton;


		/// <summary>
		/// The scene view builds its element views through the serialized source, so this link is
		/// made once per component, before any play.
		/// </summary>
		private void Awake()
		{
			_sceneView.ElementViewFactory = _elementViewSource;
		}

		/// <summary>
		/// Loads the skip button prefab under parent and pins it to the top-right corner. Anchors
		/// and pivot all get the same corner value, so the anchored position is an offset from that
		/// corner.
		/// </summary>
		public static CommonButton CreateSkipButton(GameObject parent)
		{
			var button = UnityUtils.CreateUIView("Prefabs/Drama/DramaSkipButton", parent).GetComponent<CommonButton>();
			var rectTransform = button.GetComponent<RectTransform>();
			var anchor = UnityUtils.GetAnchorPosition(UnityUtils.RectAnchor.TopRight);
			rectTransform.anchorMin = anchor;
			rectTransform.anchorMax = anchor;
			rectTransform.pivot = anchor;
			rectTransform.anchoredPosition = rectTransform.anchoredPosition + new Vector2(0, 0);
			button.Label = TermDefinition.DramaView.Skip;
			return button;
		}

		public Task Play(string title, DramaLibretto libretto, GameSettingMasterDrama setting,
				IResourceProvider rp, AudioPlayer audioPlayer, GamePadController gamePad, bool isSkipEnable,
				CancellationToken ct)
		{
			// The rect size is cast to int, which drops fractions: a width of 1280.6 becomes 1280.
			// The libretto is then converted at that size.
			var rectTransform = GetComponent<RectTransform>();
			var drama =
					libretto.ToGeneralDrama(title, (int) rectTransform.rect.size.x, (int) rectTransform.rect.size.y,
							setting);
			return Play(drama, rp, audioPlayer, gamePad, isSkipEnable, ct);
		}

		public Task Play(Drama drama,
				IResourceProvider rp, AudioPlayer audioPlayer, GamePadController gamePad, bool isSkipEnable,
				CancellationToken ct)
		{
			// A new Scene, state manager and player are made for each call. Both view objects get
			// the same resource provider before the player's scene is attached.
			var scene = new Scene();
			var stateManager = new ElementStateManager(_sceneView);
			var player = new BrateVo.Drama.Player.DramaPlayer(scene, audioPlayer, stateManager);
			_elementViewSource.ResourceProvider = rp;
			_sceneView.ResourceProvider = rp;
			_sceneView.Scene = player.Scene;
			var disposable = new CompositeDisposable();
			// The disposable returned by SetHandler is kept with the other subscriptions, so
			// OnWait serves this player only until playback ends.
			disposable.Add(player.Waiting.SetHandler((elements, ctx) => OnWait(elements, audioPlayer, gamePad, ctx)));

			if (isSkipEnable)
			{
				_skipButton = CreateSkipButton(gameObject);

				// スキップボタンを生成し、押されたらキャンセル
				var cts = new CancellationTokenSource();
				if (gamePad != null)
				{
					gamePad.ClickButtonDown(GamePadController.ButtonType.Start, _skipButton, disposable,
							() => cts.Cancel());
				}
				else
				{
					disposable.Add(_skipButton.Click.Subscribe(_ => cts.Cancel()));
				}

				// The caller's token is replaced by one merged with the skip source, so either the
				// caller or the skip input cancels playback.
				ct = ct.Merge(cts.Token).Token;
			}

			// The continuation runs on any outcome (finish, fault or cancel) and releases the
			// handler and skip subscriptions. The returned task is this continuation, so it
			// completes without rethrowing the player's exception or cancellation.
			return player.PlayAsync(drama, ct).ContinueWith(_ => { disposable.Dispose(); },
					TaskContinuationOptions.ExecuteSynchronously);
		}

		/// <summary>
		/// Called by the player at each wait. It completes with the chosen element, with null for a
		/// plain page advance, or as canceled through ct.
		/// </summary>
		private Task<Element> OnWait(IEnumerable<Element> elements,
				AudioPlayer audioPlayer, GamePadController gamePad, CancellationToken ct)
		{
			var disposable = new CompositeDisposable();
			var tcs = new TaskCompletionSource<Element>();
			if (elements.Any()) // ボタン入力待ち
			{
				foreach (var view in _sceneView.ElementViews.Where(x => elements.Contains(x.Element)))
				{
					// Each matching view gets a new trigger. The first click destroys that trigger
					// and completes the task with the view's element.
					var trigger = view.GameObject.AddComponent<ObservableEventTrigger>();
					if (trigger == null)
						continue;
					disposable.Add(trigger.OnPointerClickAsObservable().Subscribe(e =>
					{
						UnityEngine.Object.Destroy(trigger);
						tcs.SetResult(view.Element);
					}));
				}

				disposable.Add(ct.Register(() => tcs.SetCanceled()));
			}
			else
			{
				// Without a shared event trigger there is no input to wait for, so the wait
				// completes at once with null.
				if (_eventTrigger == null)
				{
					tcs.SetResult(null);
				}
				else
				{
					// Any of the inputs subscribed below plays the page-send sound and completes
					// with null.
					Action action = () =>
					{
						audioPlayer.Play(ResourceModel.SoundEffects.DramaPageSend);
						tcs.SetResult(null);
					};
					disposable.Add(ObservableExtensions.Subscribe(_eventTrigger.OnPointerClickAsObservable(), action));
					if (gamePad != null)
					{
						disposable.Add(ObservableExtensions.Subscribe(gamePad.ButtonDowns[0], action));
						disposable.Add(ObservableExtensions.Subscribe(gamePad.ButtonDowns[1], action));
					}
				}

				disposable.Add(ct.Register(() => tcs.SetCanceled()));
			}

			// Subscriptions are disposed before the result is read. For a canceled wait, reading
			// Result throws an AggregateException that wraps the cancellation.
			return tcs.Task.ContinueWith(t =>
			{
				disposable.Dispose();
				return t.Result;
			}, TaskContinuationOptions.ExecuteSynchronously);
		}
	}
}
