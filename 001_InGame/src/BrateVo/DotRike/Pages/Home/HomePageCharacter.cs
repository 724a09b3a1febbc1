/*
 * Drives the home screen's two animated sprite characters: a player avatar that wanders a fixed
 * graph of waypoints and plays routines at marked nodes, and a cat that roams a grid and runs off
 * when tapped. CreateCharacter must run first: it reads the screen setting and the sprite camera
 * view, spawns both characters and starts their coroutines under _cts, whose cancellation is tied
 * to the data context's disposables. UpdateCharacter moves the two buttons onto the characters'
 * positions so taps reach them. ChangeCharacterIterator swaps the player by cancelling only its
 * move token, and HideCharacter restores the renderer's sorting layer and disposes both
 * characters.
 */
using GeneratedCommon.Tasks;
using WelneLio;
using WelneLio.Audio;
using WelneLio.Timeline;
using WelneLio.Timeline.Unity;
using WelneLio.UI.Controls;
using BrateVo.DotRike.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;


namespace BrateVo.DotRike.Pages.Home
{
	public class HomePageCharacter : CommonView, IAudioConsumer, IComposite
	{
		[SerializeField]
		CommonButton _characterButton;

		[SerializeField]
		CommonButton _catButton;

		/// <summary>
		/// Camera view fetched from the data bag; it is the parent passed to both
		/// SSCharacter.Create calls and holds the MeshRenderer whose layer is changed.
		/// </summary>
		Transform _spriteStudioView;

		MeshRenderer _characterRenderer;

		InGame.SSCharacter _characterPlayer;

		InGame.SSCharacter _characterCat;

		/// <summary>
		/// Sorting layer the renderer had before CreateCharacter moved it to "Background";
		/// HideCharacter puts it back.
		/// </summary>
		string _sortingLayer;

		/// <summary>
		/// Equipment cached by SetCharacterPlayer; SetEquipmentsIterator attaches weapon and shield
		/// only when asked to equip.
		/// </summary>
		Item _weapon;
		Item _shield;

		ItemMaster _headgear;

		/// <summary>
		/// Viewport height from the screen setting; every position from nodes or animations, and
		/// the player's x/y scale, is multiplied by it.
		/// </summary>
		float _scale;

		/// <summary>
		/// Root token for every coroutine and fade here; it is cancelled when the data context's
		/// disposables are disposed.
		/// </summary>
		CancellationTokenSource _cts = new CancellationTokenSource();

		/// <summary>
		/// Replaced each time the player is spawned; cancelling it stops only the player's wander
		/// loop, because the cat loop runs on _cts.Token directly.
		/// </summary>
		CancellationTokenSource _moveCharacterPlayerCts;

		/// <summary>
		/// Last walking direction, written by both the player loop and the cat loop;
		/// TapCharacterIterator resumes the walk with whatever value it holds.
		/// </summary>
		Dir _dir;

		TerminalNode _terminal;

		/// <summary>
		/// Origin that cat grid cells are offset from in NodePosition.ToVector.
		/// </summary>
		static Vector2 StartPosition = new Vector2(40f, -171f);

		// uGUI
		static List<CharacterNode> nodes = new List<CharacterNode>
		{
			new CharacterNode(0, new Vector2( 40f, -171f + 5), new[] { 10, 20, 30 }),
			new CharacterNode(10, new Vector2(120f, -131f + 5), new[] { 11,  0 }),
			new CharacterNode(11, new Vector2( 40f,  -91f + 5), new[] { 10, 12 }),
			new CharacterNode(12, new Vector2(120f,  -51f + 5), new[] { 11, 13 }),
			new CharacterNode(13, new Vector2(200f,  -11f + 5), new[] { 12, 14 }, TerminalNode.Dungeon),
			new CharacterNode(14, new Vector2(280f,   29f + 5), new[] { 13    }),
			new CharacterNode(20, new Vector2(-40f, -131f + 5), new[] {  0, 21 }),
			new CharacterNode(21, new Vector2(-100f, -91f + 5), new[] { 20, 22 }),
			new CharacterNode(22, new Vector2(-170f,  -7f + 5), new[] { 21     }, TerminalNode.Ranking),
			new CharacterNode(30, new Vector2(-40f, -211f + 5), new[] {  0, 31 }),
			new CharacterNode(31, new Vector2(-120f, -251f + 5), new[] { 30, 32 }),
			new CharacterNode(32, new Vector2(-40f, -291f + 5), new[] { 31, 33 }),
			new CharacterNode(33, new Vector2( 40f, -331f + 5), new[] { 32, 34, 40 }),
			new CharacterNode(34, new Vector2(-40f, -371f + 5), new[] { 33     }, TerminalNode.Expedition),
			new CharacterNode(40, new Vector2(120f, -371f + 5), new[] { 33 }, TerminalNode.Item)
		};

		/// <summary>
		/// Cells the cat may stand on: GetNextPositions yields only neighbours found here, and the
		/// cat's first cell is drawn at random from this array.
		/// </summary>
		static NodePosition[] nodesCat = new NodePosition[]
		{
			new NodePosition( 4, -3, 0),
			new NodePosition( 3, -3, 0),
			new NodePosition( 2, -3, 0),
			new NodePosition( 4, -2, 0),
			new NodePosition( 3, -2, 0),
			new NodePosition( 2, -2, 0),
			new NodePosition( 1, -2, 0),
			new NodePosition( 0, 1, 0),
			new NodePosition( 0, 0, 0),
			new NodePosition( 0, -1, 0),
			new NodePosition( 0, -2, 0),
			new NodePosition(-1, 3, 0),
			new NodePosition(-1, 2, 0),
			new NodePosition(-1, 1, 0),
			new NodePosition(-1, 0, 0),
			new NodePosition(-1, -1, 0),
			new NodePosition(-2, 2, 0),
			new NodePosition(-2, 1, 0),
			new NodePosition(-2, 0, 0),
			new NodePosition(-3, 1, 1),
			new NodePosition(-3, 0, 1)
		};


		/// <summary>
		/// Marks waypoints where the player stops for a routine; None is a plain path node where it
		/// idles for 2 to 4 seconds.
		/// </summary>
		enum TerminalNode
		{
			None = 0,
			Dungeon,
			Ranking,
			Expedition,
			Item
		}

		public CommonButton CharacterButton => _characterButton;


		/// <summary>
		/// Order matters: _scale and _spriteStudioView are read first because both character spawns
		/// and all positioning use them.
		/// </summary>
		public void CreateCharacter(HomePageModel value)
		{
			var scs = this.GetDataBagValue<ScreenSetting>();
			InGame.Config.ViewSetting(scs);
			_scale = scs.ViewPortSize.y;
			
			_spriteStudioView = this.GetDataBagValue<Transform>("SpriteStudioCameraView");

			_characterRenderer = _spriteStudioView.GetComponent<MeshRenderer>();
			_sortingLayer = _characterRenderer.sortingLayerName;

			// While characters are shown the renderer sits on the Background layer at order 1;
			// HideCharacter restores the saved layer.
			_characterRenderer.sortingLayerName = "Background";
			_characterRenderer.sortingOrder = 1;

			// A zero duration makes the player's fade-in jump straight from alpha 0 to 1 once
			// equipment is set.
			SetCharacterPlayer(value, value.LatestSelectedCharacterMaster, 0f, _cts.Token);
			NodePosition startPositionCat = SetCharacterCat(value, _cts.Token);

			// The player loop gets its own cancellable token so ChangeCharacterIterator can stop
			// it without touching the cat.
			_moveCharacterPlayerCts = _cts.Token.ToCancellationTokenSourceOneWay();
			TaskHelper.StartCoroutine(MoveCharacterPlayerIterator(0, _moveCharacterPlayerCts.Token));
			TaskHelper.StartCoroutine(MoveCharacterCatIterator(startPositionCat, _cts.Token)).FireAndForget();

			DataContextDisposables.Add(Disposable.Create(() => _cts.Cancel()));

			// クリックするとボタン音再生でうザイので消す
			_characterButton.Sound = null;
			_catButton.Sound = null;
		}
		/// <summary>
		/// Needs CreateCharacter to have run: the player's button follows only when the player has
		/// a position, while the cat's position is read whenever the view exists.
		/// </summary>
		public void UpdateCharacter()
		{
			if (_spriteStudioView != null) {
				if (_characterPlayer != null) {
					if (_characterPlayer.PositionIfPresent.HasValue) {
						_characterButton.transform.localPosition = _characterPlayer.Position;
					}
				}
				_catButton.transform.localPosition = _characterCat.Position;
			}
		}



		/// <summary>
		/// Waypoint of the player graph; Position widens the given Vector2 to a Vector3 with z 0,
		/// and Connections holds neighbour ids.
		/// </summary>
		struct CharacterNode
		{
			public int Id
			{
				get;
				private set;
			}

			public Vector3 Position
			{
				get;
				private set;
			}

			public int[] Connections
			{
				get;
				private set;
			}

			public TerminalNode Terminal
			{
				get;
				private set;
			}

			public CharacterNode(int id, Vector2 position, int[] connections, TerminalNode terminal = TerminalNode.None)
			{
				Id = id;
				Position = position;
				Connections = connections;
				Terminal = terminal;
			}
		}
			

		#region Character Behavior
		/// <summary>
		/// Reacts to taps: each click plays a downward damage animation, waits for it, pauses 0.5 s
		/// and resumes walking. animationPlaying is called with true before and false after, so a
		/// caller can pause movement. With canSkip the loop ends normally after one reaction;
		/// otherwise it runs until either token is cancelled.
		/// </summary>
		IEnumerator TapCharacterIterator(InGame.SSCharacter character, CommonButton button, bool canSkip, CancellationToken cancelTap, CancellationToken ct, Action<bool> animationPlaying = null)
		{
			while (!ct.IsCancellationRequested && !cancelTap.IsCancellationRequested) {
				yield return button.Click.ToFirstTask(cancelTap, true);
				if (ct.IsCancellationRequested || cancelTap.IsCancellationRequested) {
					yield break;
				}

				if (animationPlaying != null) {
					animationPlaying(true);
				}
				character.PlayDamage(Dir.Down);
				yield return WaitAnimationAsync(character, ct);
				if (ct.IsCancellationRequested) {
					yield break;
				}

				yield return TaskHelper.Delay(0.5f, this, ct);
				if (ct.IsCancellationRequested) {
					yield break;
				}
				character.PlayWalk(_dir, 1f, false);

				if (animationPlaying != null) {
					animationPlaying(false);
				}

				if (canSkip) {
					break;
				}
			}
		}

		/// <summary>
		/// Races the tap loop against a delay; whichever finishes first, the tap loop's own token
		/// is cancelled so it stops listening. With canSkip a single tap ends the wait early. If
		/// the tap task ended Canceled, that task is returned in place of a completed one.
		/// </summary>
		Task WaitDelayAndTapAsync(InGame.SSCharacter character, CommonButton button, float second, Behaviour behaviour, CancellationToken ct, bool canSkip = false)
		{
			CancellationTokenSource cts = ct.ToCancellationTokenSourceOneWay();
			Task tapTask = TaskHelper.StartCoroutine(TapCharacterIterator(character, button, canSkip, cts.Token, ct));

			return Task.WhenAny(tapTask, TaskHelper.Delay(second, behaviour, ct))
				.OnSuccessWithTask(() => {
					cts.Cancel();
					if (tapTask.Status == TaskStatus.Canceled) {
						return tapTask;	
					}
					return Task.CompletedTask;
				});
		}

		/// <summary>
		/// Same race as WaitDelayAndTapAsync but against a movement; the tap callback pauses the
		/// move animation during the damage reaction and resumes it afterwards, so the sprite does
		/// not slide while reacting.
		/// </summary>
		Task WaitMoveAndTapAsync(InGame.SSCharacter character, CommonButton button, Vector3 from, Vector3 to, float speed, CancellationToken ct, bool canSkip = false)
		{
			CancellationTokenSource cts = ct.ToCancellationTokenSourceOneWay();

			var move = CreateMoveAnimation(from, to, speed);

			Task tapTask = TaskHelper.StartCoroutine(TapCharacterIterator(character, button, canSkip, cts.Token, ct, (animationPlaying) => {
				if (animationPlaying) {
					move.Pause();
				}
				else {
					move.Resume();
				}
			}));
			// The animation runs in unscaled node units; each tick scales the value by _scale
			// before positioning.
			Task moveTask = move.StartAsync(() => UpdatePosition(character, move.Value * _scale), ct);

			return Task.WhenAny(tapTask, moveTask)
				.OnSuccessWithTask(() => {
				cts.Cancel();
				if (tapTask.Status == TaskStatus.Canceled) {
					return tapTask;
				}
				return Task.CompletedTask;
			});
		}

		/// <summary>
		/// Movement with no tap handling, used by the cat; ThrowIfException makes a failed
		/// animation fault the returned task.
		/// </summary>
		Task WaitMoveAsync(InGame.SSCharacter character, Vector3 from, Vector3 to, float speed, CancellationToken ct)
		{
			var move = CreateMoveAnimation(from, to, speed);

			return move.StartAsync(() => UpdatePosition(character, move.Value * _scale), ct)
				.Then((t) => t.ThrowIfException());
		}

		/// <summary>
		/// Skips null or disposed characters, since move and fade callbacks can still tick after a
		/// character has been replaced. z follows y, so depth order tracks height on screen: y -171
		/// gives z 829.
		/// </summary>
		void UpdatePosition(InGame.SSCharacter character, Vector3 pos)
		{
			if (character == null || character.IsDisposed) {
				return;
			}

			pos.z = pos.y + 1000f;
			character.UpdatePosition(pos);
		}

		#endregion

		#region Set/Change Character
		/// <summary>
		/// The cat is created as HomeNpc with id 4 and placed on a random cell; the cell is
		/// returned so MoveCharacterCatIterator starts from it.
		/// </summary>
		NodePosition SetCharacterCat(HomePageModel value, CancellationToken ct)
		{
			_characterCat = InGame.SSCharacter.Create(InGame.CharacterType.HomeNpc, 4, _spriteStudioView);
			NodePosition startPosition = nodesCat[UnityEngine.Random.Range(0, nodesCat.Length)];
			var pos = startPosition.ToVector(StartPosition);
			UpdatePosition(_characterCat, pos * _scale);
			return startPosition;
		}


		/// <summary>
		/// Stops the wander loop, hides and disposes the old player, waits a frame, spawns the new
		/// one with a 0.2 s fade-in, and restarts wandering from node 0. The iterator then runs
		/// that loop itself, so it does not finish until the new move token is cancelled.
		/// </summary>
		public IEnumerator ChangeCharacterIterator(HomePageModel value, CharacterMaster characterMaster, CancellationToken ct)
		{
			_moveCharacterPlayerCts.Cancel();

			_characterPlayer.Visible = false;
			_characterPlayer.Dispose();
			_characterPlayer = null;

			yield return null;

			SetCharacterPlayer(value, characterMaster, 0.2f, ct);
			_moveCharacterPlayerCts = _cts.Token.ToCancellationTokenSourceOneWay();
			yield return MoveCharacterPlayerIterator(0, _moveCharacterPlayerCts.Token);
		}

		/// <summary>
		/// Spawns the player transparent at (40, -166), which is node 0's position (-171 + 5),
		/// times _scale. Scale 2.5 becomes 2.5 × _scale on x and y, with z reset to 1. After
		/// equipment is set, it walks down and fades in over duration.
		/// </summary>
		void SetCharacterPlayer(HomePageModel value, CharacterMaster characterMaster, float duration, CancellationToken ct)
		{
			_characterPlayer = InGame.SSCharacter.Create(InGame.CharacterType.HomePlayer, characterMaster.ImageId, _spriteStudioView);
			_characterPlayer.SetAlpha(0f);

			Vector3 pos = new Vector3(40, -166, 0); // 左上端
			Vector3 scale = new Vector3 (2.5f, 2.5f, 1f);

			UpdatePosition(_characterPlayer, pos * _scale);
			scale *= _scale;
			scale.z = 1f;
			_characterPlayer.UpdateScale(scale);

			_weapon = value.ItemModel.EquippedWeapon;
			_shield = value.ItemModel.EquippedShield;
			_headgear = value.ItemModel.GetEquippedHeadgear(characterMaster.Id);

			SetEquipmentsAsync(false, ct)
				.OnSuccess(() => {
					_characterPlayer.PlayWalk(Dir.Down, 1f, false);
					FadeCharacterAsync(duration, 0f, 1f, ct);
				}).FireAndForget();
		}
		
		Task SetEquipmentsAsync(bool isEquip, CancellationToken ct)
		{
			return TaskHelper.StartCoroutine(SetEquipmentsIterator(isEquip, ct));
		}

		/// <summary>
		/// When isEquip is false, weapon and shield are removed; headgear is applied or removed
		/// from _headgear alone, whatever isEquip is.
		/// </summary>
		IEnumerator SetEquipmentsIterator(bool isEquip, CancellationToken ct)
		{
			yield return null;	// コンポーネント取得の時間差対策
			if (ct.IsCancellationRequested) {
				yield break;
			}

			if (isEquip) {
				if (_weapon != null) {
					_characterPlayer.EquipWeapon(_weapon.ItemMaster.ImageId);
				}
				if (_shield != null) {
					_characterPlayer.EquipShield(_shield.ItemMaster.ImageId);
				}
			}
			else {
				_characterPlayer.RemoveWeapon();
				_characterPlayer.RemoveShield();
			}

			if (_headgear != null) {
				_characterPlayer.EquipHeadgear(_headgear.ImageId);
			}
			else {
				_characterPlayer.RemoveHeadgear();
			}
		}


		#endregion

		#region Character Player Behavior

		/// <summary>
		/// Waits 3 s, then loops: picks a random neighbour other than the node it came from, walks
		/// there at speed 90 while reacting to taps, then plays the routine of the reached node.
		/// previousId starts at 0, equal to start node 0, so the first step may go to 10, 20 or 30.
		/// </summary>
		IEnumerator MoveCharacterPlayerIterator(int startId, CancellationToken ct)
		{
			int currentId = startId;
			int previousId = 0;
			yield return TaskHelper.Delay(3f, this, ct);
			while (!ct.IsCancellationRequested) {
				// 次の行き先決め
				var availableNode = nodes.First(x => x.Id == currentId);
				var connections = availableNode.Connections.Where(x => x != previousId).ToArray();
				// Dead ends such as 22, whose only neighbour is 21, leave no other choice, so the
				// walk turns back to previousId.
				int nextId = connections.Any() ? connections[UnityEngine.Random.Range(0, connections.Length)] : previousId;

				CharacterNode nextNode = nodes.First(x => x.Id == nextId);

				// 進行方向
				var pos = availableNode.Position;
				var nextPos = nextNode.Position;
				_dir = GetDirection(pos, nextPos);
				this._characterPlayer.PlayWalk(_dir, 1f, false);

				// The player is invisible at node 14: it fades out over 0.2 s while heading there
				// and fades back in 0.8 s after leaving.
				if (nextId == 14) {
					FadeCharacterAsync(0.2f, 1f, 0f, ct);
				}
				if (currentId == 14) {
					// 出現時はちょっと遅れて表示
					TaskHelper.Delay(0.8f, this, ct).Then((t) => FadeCharacterAsync(0.2f, 0f, 1f, ct));
				}
				// At speed 90, node 0 to node 10 is √(80² + 40²) ≈ 89.4 units, which gives a 993
				// ms move.
				yield return WaitMoveAndTapAsync(this._characterPlayer, this._characterButton, pos, nextPos, 90, ct);

				// 端末ごとに行動
				this._terminal = nextNode.Terminal;
				switch (this._terminal) {
					case TerminalNode.Dungeon:
						// Node 13 is the Dungeon node. Arriving from 12 equips and plays Joy0;
						// arriving back from 14 plays Joy1 when Range(0, 100) gives 71 to 99 (29
						// of 100 values), otherwise the crouch and drink routine.
						if (currentId != 14) {
							yield return TaskHelper.Delay(0.5f, this, ct);
							// 体操
							yield return SetEquipmentsAsync(true, ct);
							this._characterPlayer.PlayJoy0();
							yield return WaitAnimationAsync(this._characterPlayer, ct);
							yield return TaskHelper.Delay(1f, this, ct);
						}
						else if (UnityEngine.Random.Range(0, 100) > 70) {
							yield return TaskHelper.Delay(0.5f, this, ct);
							// 両手上げ
							this._characterPlayer.PlayJoy1();
							yield return WaitAnimationAsync(this._characterPlayer, ct);
							yield return TaskHelper.Delay(1f, this, ct);
							yield return SetEquipmentsAsync(false, ct);
						}
						else {
							yield return TaskHelper.Delay(1f, this, ct);
							// 四つんばい
							yield return SetEquipmentsAsync(false, ct);
							this._characterPlayer.PlayDie0();
							yield return WaitAnimationAsync(this._characterPlayer, ct);
							yield return TaskHelper.Delay(3f, this, ct);
							this._characterPlayer.PlayDrink();
							yield return WaitAnimationAsync(this._characterPlayer, ct);
							yield return TaskHelper.Delay(1f, this, ct);
						}
						break;

					case TerminalNode.Ranking:
						// 休憩
						// 立ち食い
						yield return TaskHelper.Delay(2f, this, ct);
						this._characterPlayer.PlayEat();
						yield return WaitAnimationAsync(this._characterPlayer, ct);
						yield return TaskHelper.Delay(0.5f, this, ct);

						// 寝る
						this._dir = Dir.Down;
						this._characterPlayer.PlaySleep();
						SetEquipmentsAsync(false, ct).FireAndForget();
						// Sleep lasts up to 10 s; canSkip lets one tap wake the character early.
						yield return WaitDelayAndTapAsync(this._characterPlayer, this._characterButton, 10f, this, ct, true);

						// おはようのジェスチャー
						this._characterPlayer.StopAnimation();
						yield return TaskHelper.Delay(1f, this, ct);
						this._characterPlayer.PlayDrink();
						yield return WaitAnimationAsync(this._characterPlayer, ct);
						yield return TaskHelper.Delay(0.5f, this, ct);
						break;

					case TerminalNode.Expedition:
						// お遣い（読書）
						yield return TaskHelper.Delay(2f, this, ct);
						this._characterPlayer.PlayRead();
						yield return WaitAnimationAsync(this._characterPlayer, ct);
						yield return TaskHelper.Delay(1f, this, ct);
						break;

					case TerminalNode.Item:
						// お片付け
						yield return TaskHelper.Delay(2f, this, ct);
						this._characterPlayer.PlayWand(Dir.DownRight);
						yield return WaitAnimationAsync(this._characterPlayer, ct);
						this._characterPlayer.PlayWand(Dir.DownRight);
						yield return WaitAnimationAsync(this._characterPlayer, ct);
						yield return TaskHelper.Delay(1f, this, ct);
						break;

					case TerminalNode.None:
						// Integer Range excludes the upper bound, so the idle wait is 2, 3 or 4
						// seconds.
						int waitSecond = UnityEngine.Random.Range(2, 5);
						yield return WaitDelayAndTapAsync(this._characterPlayer, this._characterButton, waitSecond, this, ct);
						break;
				}
				this._characterPlayer.PlayWalk(_dir, 1f, false);

				previousId = currentId;
				currentId = nextId;
			}
		}

		/// <summary>
		/// Delay variant that faults when the underlying delay faults; the cat loop uses it with
		/// its click-cancellable token.
		/// </summary>
		Task Delay(float second, CancellationToken ct)
		{
			return TaskHelper.Delay(second, this, ct).Then((t) => t.ThrowIfException());
		}

		/// <summary>
		/// Runs the character's wait-for-animation coroutine under ct.
		/// </summary>
		Task WaitAnimationAsync(InGame.SSCharacter character, CancellationToken ct)
		{
			return TaskHelper.StartCoroutine(WaitAnimationIterator(character), ct).Then((t) => t.ThrowIfException());
		}

		IEnumerator WaitAnimationIterator(InGame.SSCharacter character)
		{
			return character.WaitAnimation(-1); // -1 = 無限
		}

		/// <summary>
		/// Returns one of four diagonals only. sub is start minus end, so positive x means moving
		/// left; zero x counts as right and zero y as up. Node 0 to node 10 gives sub (-80, -40),
		/// so UpRight.
		/// </summary>
		Dir GetDirection(Vector3 start, Vector3 end)
		{
			var sub = start - end;
			if (sub.x > 0f) {
				if (sub.y > 0f) {
					return Dir.DownLeft;
				}
				else {
					return Dir.UpLeft;
				}
			}
			else {
				if (sub.y > 0) {
					return Dir.DownRight;
				}
				else {
					return Dir.UpRight;
				}
			}
		}
		#endregion

		#region Cat Behavior
		/// <summary>
		/// Picks one of three cat sounds; Next(0, 3) returns 0, 1 or 2.
		/// </summary>
		IPlayList RandomCatMew(System.Random random) {
			switch (random.Next(0, 3)) {
				case 0: return ResourceModel.SoundEffects.Cat1;
				case 1: return ResourceModel.SoundEffects.Cat2;
				case 2: return ResourceModel.SoundEffects.Cat3;
				default: return ResourceModel.SoundEffects.Cat1;
			}
		}

		/// <summary>
		/// Yields the orthogonal neighbours of the cell that appear in nodesCat. Two checks stop
		/// the step left from (-2, 1, 0) and the step right from (-3, 1, 0).
		/// </summary>
		IEnumerable<NodePosition> GetNextPositions(NodePosition currentPos)
		{
			NodePosition[] positions = new NodePosition[]
			{
				 new NodePosition( 0, -1, 0),
				 new NodePosition( 0, 1, 0),
				 new NodePosition(-1, 0, 0),
				 new NodePosition( 1, 0, 0),
			};

			foreach (var p in positions) {
				var pos = currentPos + p;
				if (currentPos == new NodePosition(-2, 1, 0) && pos.X < -2) {
					continue;
				}

				if (currentPos == new NodePosition(-3, 1, 0) && pos.X > -3) {
					continue;
				}

				// FirstOrDefault gives default(NodePosition) when no cell matches, and such
				// results are not yielded.
				var target = nodesCat.FirstOrDefault(x => x == pos);
				if (target != default(NodePosition)) {
					yield return target;
				}
			}
		}

		/// <summary>
		/// Each loop draws 0 to 99: below 85 walks a cell, below 95 pauses, else an idle routine. A
		/// button click cancels cts, which ends the current wait through waitingClickCt. On the
		/// next loop a mew plays, runAwayCountDown is set to 10 and a fresh cts is made. While the
		/// count is above zero the cat always walks.
		/// </summary>
		IEnumerator MoveCharacterCatIterator(NodePosition node, CancellationToken ct)
		{
			NodePosition prevPos = default(NodePosition);
			NodePosition pos = node;
			CancellationTokenSource cts = ct.ToCancellationTokenSourceOneWay();

			// ねこが走っているときに近づくと音がなる
			DataContextDisposables.Add(_catButton.Click.Subscribe(_ => {
				cts.Cancel();
			}));

			System.Random random = new System.Random();
			int runAwayCountDown = 0;
			while (!ct.IsCancellationRequested) {
				if (cts.Token.IsCancellationRequested) {
					this.Play(RandomCatMew(random));
					runAwayCountDown = 10;
					cts = ct.ToCancellationTokenSourceOneWay();
				}
				CancellationToken waitingClickCt = cts.Token;

				switch (UnityEngine.Random.Range(0, 100)) {
					case var n when n < 85 || runAwayCountDown > 0:
						var nextPositions = GetNextPositions(pos).ToArray();
						NodePosition nextPos;
						// A single neighbour is taken even if it is the previous cell; otherwise
						// the previous cell is dropped so the cat does not step straight back.
						if (nextPositions.Length == 1) {
							nextPos = nextPositions.First();
						}
						else {
							nextPositions = nextPositions.Where(x => x != prevPos).ToArray();
							nextPos = nextPositions[UnityEngine.Random.Range(0, nextPositions.Length)];
						}
						var start = pos.ToVector(StartPosition);
						var end = nextPos.ToVector(StartPosition);
						this._dir = GetDirection(start, end);
						this._characterCat.PlayWalk(_dir, 1f, false);

						// After a tap the count runs 10 down to 1: nine steps at 400, one at 200,
						// then the decrement to 0 triggers a 4 s rest before normal 120-speed
						// walking.
						var speed = runAwayCountDown > 1 ? 400 : runAwayCountDown > 0 ? 200 : 120; // 速いほど捕まえにくい。走り状態だと速い
						yield return WaitMoveAsync(this._characterCat, start, end, speed, waitingClickCt);
						if (runAwayCountDown > 0 && (--runAwayCountDown == 0)) {
							yield return Delay(4f, waitingClickCt);
						}

						prevPos = pos;
						pos = nextPos;
						break;

					case var n when n < 95:
						// Integer Range(1, 2) excludes 2, so the pause is always 1 second.
						int delay = UnityEngine.Random.Range(1, 2);
						yield return Delay(delay, waitingClickCt);
						break;

					default:
						// 0 = ストレッチ、1 = あくび
						yield return Delay(2f, waitingClickCt);

						// The bound Random.Range(1, 4) is drawn again at every check of the loop
						// condition.
						for (int i = 0; i < UnityEngine.Random.Range(1, 4); ++i) {
							switch (UnityEngine.Random.Range(0, 100)) {
								case var n when n < 50:
									this._characterCat.PlayScratch();
									yield return WaitAnimationAsync(this._characterCat, waitingClickCt);
									break;
								default:
									this._characterCat.PlayYawn();
									yield return WaitAnimationAsync(this._characterCat, waitingClickCt);
									break;
							}
						}

						// 0 = 寝る、1 = 覚醒
						if (UnityEngine.Random.Range(0, 100) < 75) {
							yield return Delay(0.2f, waitingClickCt);
							this._characterCat.PlaySleepJustOnce();
							yield return WaitAnimationAsync(this._characterCat, waitingClickCt);
							this._characterCat.StopAnimation();
							yield return Delay(10f, waitingClickCt);
							this._characterCat.PlayYawn();
							yield return WaitAnimationAsync(this._characterCat, waitingClickCt);

							this._dir = Dir.DownLeft;
							this._characterCat.PlayWalk(_dir, 1f, false);
							yield return Delay(1f, waitingClickCt);
						}
						else {
							this._dir = Dir.DownLeft;
							this._characterCat.PlayWalk(_dir, 1f, false);
							yield return Delay(1f, waitingClickCt);
						}
						break;
				}
			}
		}
		#endregion

		#region Move/Fade Character

		/// <summary>
		/// Duration in ms is distance / speed × 1000, truncated; 89.4 units at 90 gives 993 ms, and
		/// equal points give zero.
		/// </summary>
		static Vector3Animation CreateMoveAnimation(Vector3 from, Vector3 to, float speed = 90f)
		{
			float distance = Vector3.Distance(from, to);

			return new Vector3Animation()
			{
				Duration = new Duration((int)(distance / speed * 1000)),
				From = from,
				To = to,
				AutoReverse = false,
				RepeatBehavior = RepeatBehavior.Once
			};
		}

		/// <summary>
		/// Animates alpha with a circle ease-out. Each tick reads _characterPlayer afresh, so a
		/// fade started before a swap applies to whichever player exists then, and ticks do nothing
		/// while it is null.
		/// </summary>
		Task FadeCharacterAsync(float duration, float from, float to, CancellationToken ct)
		{
			var fanim = new FloatAnimation()
			{
				Duration = new Duration((int)(duration * 1000)),
				From = from,
				To = to,
				EasingFunction = new CircleEase()
				{
					Mode = EasingMode.EaseOut
				},
				AutoReverse = false,
				RepeatBehavior = RepeatBehavior.Once
			};
			var anim = fanim;
			return anim.StartAsync(() => {
				if (_characterPlayer != null) {
					_characterPlayer.SetAlpha(anim.Value);
				}
			}, ct);
		}
		#endregion


		public void HideCharacter()
		{
			// this == null uses Unity's overloaded equality, so the method also returns early once
			// the component has been destroyed.
			if (this == null || _characterRenderer == null) {
				return;
			}

			_characterRenderer.sortingLayerName = _sortingLayer;

			if (_characterPlayer != null) {
				_characterPlayer.Visible = false;
				_characterPlayer.Dispose();
			}

			if (_characterCat != null) {
				_characterCat.Visible = false;
				_characterCat.Dispose();
			}
		}

	}
}
