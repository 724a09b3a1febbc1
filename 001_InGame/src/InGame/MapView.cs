/*
 * Turns a MapModel's character grid into visuals. Most cells become quads in one mesh, built by
 * MapMeshBuilder on the "Map Layer". Stairs, torches and remains-map backgrounds are separate
 * GameObjects. MapView picks a chip number for each cell: wall and water shapes come from their
 * 3x3 neighbours, and floors come from a resolver seeded by map size. It then feeds the mesh
 * builder and creates the StairsView, MiniMapView and MapSpotlight. Changes to the model's
 * StairsVisible property go to the stairs view and mini map until Dispose detaches the handler,
 * and spotlight calls pass straight through to MapSpotlight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrateVo.DotRike;
using WelneLio.Randoms;
using WelneLio.Resource;
using UnityEngine;

namespace InGame
{
	/// <summary>
	/// Packs one textured quad per map chip into a single Mesh. All quads use the texture of the
	/// first chip that has a sprite.
	/// </summary>
	internal class MapMeshBuilder
	{
		public struct MapChipInfo
		{
			public Loc Loc { get; private set; }
			public Sprite Sprite { get; private set; }

			public MapChipInfo(Loc loc, Sprite sprite) : this()
			{
				Loc = loc;
				Sprite = sprite;
			}
		}

		private struct VerticesAndUVs
		{
			public Vector3[] Vertices { get; private set; }

			/// <summary>
			/// Maps a quad corner, in CalculateVertices order, to an entry of the sprite's uv
			/// array: corner 0 to uv 0, 1 to uv 2, 2 to uv 3 and 3 to uv 1.
			/// </summary>
			public Vector2 this[int uvIndex]
			{
				get
				{
					switch (uvIndex)
					{
					case 0:
						return _uvs[0];
					case 1:
						return _uvs[2];
					case 2:
						return _uvs[3];
					case 3:
						return _uvs[1];
					default:
						throw new ArgumentOutOfRangeException();
					}
				}
			}
			
			private Vector2[] _uvs;

			public VerticesAndUVs(Vector3[] vertices, Vector2[] uvs) : this()
			{
				Vertices = vertices;
				_uvs = uvs;
			}
		}

		private const int VertexCount = 4;
		/// <summary>
		/// Quad order over the corners made by CalculateVertices (0 top-left, 1 top-right, 2
		/// bottom-left, 3 bottom-right). The order 0, 1, 3, 2 walks top-left, top-right,
		/// bottom-right, bottom-left around the edge.
		/// </summary>
		private static readonly int[] _indicesPack = {0, 1, 3, 2};

		private MeshRenderer _meshRenderer;
		private Mesh _mesh;

		private int[] _indices;
		private Vector2[] _uvs;
		private Vector3[] _vertices;

		/// <summary>
		/// The new mesh is shared with the renderer's MeshFilter at once. The renderer stays hidden
		/// until a Rebuild with chips.
		/// </summary>
		public MapMeshBuilder(MeshRenderer meshRenderer)
		{
			_meshRenderer = meshRenderer;
			_meshRenderer.GetComponent<MeshFilter>().sharedMesh = _mesh = new Mesh();
			_meshRenderer.enabled = false;
		}

		public void Rebuild(MapChipInfo[] mapChips)
		{
			if (_meshRenderer == null)
				return;

			if (mapChips.Length == 0)
			{
				_meshRenderer.enabled = false;
				_mesh.Clear();
				return;
			}
			
			// Buffers are reallocated only when the chip count changes; with the same count they
			// are overwritten in place.
			if (_indices == null || _indices.Length != mapChips.Length * VertexCount)
			{
				_indices = new int[mapChips.Length * VertexCount];
				_vertices = new Vector3[mapChips.Length * VertexCount];
				_uvs = new Vector2[mapChips.Length * VertexCount];
			}

			// First throws if no chip has a sprite, so a non-empty array needs at least one chip
			// with a sprite.
			var texture = mapChips.First(x => x.Sprite != null).Sprite.texture;
			_meshRenderer.material.mainTexture = texture;

			var halfSize = Config.ActualMapChipSize / 2f;
			
			// ついでに、スプライトの原点はすべてアンカーポイントに置かれていることを前提とする
			int index = 0;
			// index advances only for chips with a sprite, so drawn quads are packed at the front
			// of the buffers.
			for (int i = 0; i < mapChips.Length; ++i)
			{
				var mapChip = mapChips[i];
				var sprite = mapChip.Sprite;
				if (sprite == null)
					continue;
				
				var loc = mapChip.Loc;
				var pos = loc.ToPosition();
				var verticesAndUVs = GetVerticesAndUVs(sprite, pos, halfSize);
				var vertexIndex = index;
				for (int j = 0; j < VertexCount; ++j)
				{
					// Each quad's indices point into its own block of four vertices, reordered by
					// _indicesPack. For example, the second drawn chip has vertexIndex 4 and gets
					// indices 4, 5, 7, 6.
					_indices[index] = vertexIndex + _indicesPack[j];
					_vertices[index] = verticesAndUVs.Vertices[j];
					// Goes through the indexer rather than the raw uv array, so each corner gets
					// its matching sprite UV.
					_uvs[index] = verticesAndUVs[j];
					++index;
				}
			}

			// Clearing first drops the old indices, so a vertex array of a different length can be
			// assigned without clashing with them.
			_mesh.Clear();
			_mesh.vertices = _vertices;
			_mesh.uv = _uvs;
			_mesh.SetIndices(_indices, MeshTopology.Quads, 0);
			_mesh.RecalculateBounds();
			_meshRenderer.enabled = true;
		}

		public void Clear()
		{
			_meshRenderer.enabled = false;
			_mesh.Clear();
		}

		/// <summary>
		/// Corner i takes its x offset from bit 0 and its y offset from bit 1. With halfSize 16 and
		/// center (0,0), i=0 gives (-16,16), i=1 (16,16), i=2 (-16,-16) and i=3 (16,-16).
		/// </summary>
		private Vector3[] CalculateVertices(Sprite sprite, Vector3 center, float halfSize)
		{
			var result = new Vector3[VertexCount];
			for (int i = 0; i < VertexCount; ++i)
			{
				float dx = ((i & 1) == 0) ? -halfSize : halfSize;
				float dy = ((i & 2) == 0) ? halfSize : -halfSize;
				result[i] = center + new Vector3(dx, dy);
			}
			return result;
		}

		private VerticesAndUVs GetVerticesAndUVs(Sprite sprite, Vector3 center, float halfSize)
		{
			return new VerticesAndUVs(CalculateVertices(sprite, center, halfSize), sprite.uv);
		}
	}

	public class MapView : IDisposable
	{
		public MiniMapView MiniMap { get; private set; }

		private MapModel _map;
		private MapSpotlight _spotlight;
		private StairsView _stairsView;
		private MapMeshBuilder _meshBuilder;
		private IDisposable _subscription;
		/// <summary>
		/// Holds every separately instantiated object (torches, remains backgrounds, stairs and
		/// floor) so Dispose can destroy them.
		/// </summary>
		private readonly List<GameObject> _mapChipObjects = new List<GameObject>();
		
		public MapView(MapModel map)
		{
			_map = map;
			MiniMap = new MiniMapView(_map);
			// The seed is rows × cols × room count, so equal sizes and room counts give the same
			// floor variations. For example, 40 × 60 × 8 rooms gives 19200.
			var random = new XorshiftRandom((uint)(_map.Rows * _map.Cols * _map.Rooms.Length));
			Setup(_map.IsBottomFloor, random);
			_spotlight = new MapSpotlight(_map.Rows, _map.Cols, _map.Rooms);
			// Setup has already created _stairsView, so StairsVisible changes that arrive from
			// here on have a target.
			map.PropertyChanged += SourcePropertyChanged;
			_subscription = System.Reactive.Disposables.Disposable.Create(() =>
			{
				map.PropertyChanged -= SourcePropertyChanged;
			});
		}

		/// <summary>
		/// Only StairsVisible is handled. The mini map reacts to IsShowing and IsHidden only, so
		/// IsCrystalHidden changes the stairs view but leaves the mini map as it was.
		/// </summary>
		private void SourcePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			var map = (MapModel)sender;
			switch (e.PropertyName)
			{
			case nameof(MapModel.StairsVisible):
				_stairsView.SetVisibleState(map.StairsVisible);
				switch (map.StairsVisible)
				{
				case MapModel.StairsVisibleState.IsShowing:
					MiniMap.ShowStairs();
					break;
				case MapModel.StairsVisibleState.IsHidden:
					MiniMap.HideStairs();
					break;
				}
				break;
			}
		}

		public void Dispose()
		{
			MiniMap.Dispose();
			_stairsView.Dispose();
			_spotlight.Dispose();
			// Clearing the mesh also hides the renderer on the map layer. The last step detaches
			// the model handler.
			_meshBuilder.Clear();
			foreach (var mapChipObject in _mapChipObjects)
				GameObject.Destroy(mapChipObject);
			_mapChipObjects.Clear();
			_subscription.Dispose();
		}

		/// <summary>
		/// Returns the 3x3 block around the cell in row-major order (dr outer, dc inner), with 1
		/// where IsWallCell holds. Index 4 is the cell itself, index 1 is row-1 and index 7 is
		/// row+1.
		/// </summary>
		private int[] CollectWallNeighbors(int row, int col)
		{
			Assert.IsTrue(_map.MapData[row, col] == '#');
			
			var result = new int[9];
			int i = 0;
			for (int dr = -1; dr <= 1; dr++)
				for (int dc = -1; dc <= 1; dc++)
					result[i++] = _map.IsWallCell(row + dr, col + dc) ? 1 : 0;
			return result;
		}

		/// <summary>
		/// Same layout as CollectWallNeighbors, but testing IsWaterCell.
		/// </summary>
		private int[] CollectWaterNeighbors(int row, int col)
		{
			Assert.IsTrue(_map.MapData[row, col] == '~');
			
			var result = new int[9];
			int i = 0;
			for (int dr = -1; dr <= 1; dr++)
				for (int dc = -1; dc <= 1; dc++)
					result[i++] = _map.IsWaterCell(row + dr, col + dc) ? 1 : 0;
			return result;
		}
		
		// 床や水色は共通だが、壁は上下左右の壁と人や物の有無に応じて形を決める
		private int GetMapChipNo(int row, int col, VariationMapChipResolver variationMapChipResolver)
		{
			// Walls ('#') and water ('~') take shapes from their neighbours. Any other character
			// is floor and takes a variation from the resolver, which draws from the seeded
			// random.
			switch (_map.MapData[row, col])
			{
			case '#':
				return GetWallMapChipNo(row, col, variationMapChipResolver);
			case '~':
				return GetWaterMapChipNo(row, col);
			default:
				return variationMapChipResolver.GetFloorMapChipId();
			}
		}
		
		private int GetWallMapChipNo (int row, int col, VariationMapChipResolver variationMapChipResolver)
		{
			var neighbors = CollectWallNeighbors(row, col);
			return MapChipUtils.GetWallMapChipNo(neighbors, _map.MapChipId, variationMapChipResolver);
		}
		
		// 水型を判定する
		private int GetWaterMapChipNo(int row, int col)
		{
			var neighbors = CollectWaterNeighbors(row, col);
			return MapChipUtils.GetWaterMapChipNo(neighbors);
		}

		/// <summary>
		/// Falls back to chip set 0 when the requested set loads as null or empty.
		/// </summary>
		private Sprite[] SafeGetMapChipSet(int mapChipId)
		{
			Func<int, Sprite[]> load = id => AssetBundleAssetLoader.LoadAll<Sprite>(BundlePath.GetMapChipSet(id));

			var mapChipSet = load.Invoke(mapChipId);

			return mapChipSet != null && mapChipSet.Length > 0 ? mapChipSet : load.Invoke(0);
		}

		// マップデータはここでマップチップ化
		private void Setup(bool isBottomFloor, RandomBase temporaryRandom)
		{
			// The first pass stores each cell's chip number in delta. wallMark flags remains-map
			// cells that also get a background object. The stairs cell is skipped in both passes,
			// so its delta stays 0 and its mesh entry stays empty.
			int rows = _map.Rows, cols = _map.Cols;
			var delta = new int[rows, cols];
			var wallMark = new bool[rows, cols];

			// マップチップ全体
			var mapChipSet = SafeGetMapChipSet(_map.MapChipId);
			var mapChipPrefab = AssetBundleAssetLoader.Load<GameObject>(BundlePath.GetMapChipPrefab());
			var mapChipTorchPrefab = AssetBundleAssetLoader.Load<GameObject>(BundlePath.GetMapChipTorchPrefab());
			var mapChipBgPrefab = AssetBundleAssetLoader.Load<GameObject>(BundlePath.GetMapChipRemainsBgPrefab());
			var localScale = Utils.GetMapChipScale();
			var stairsLoc = _map.StairsLoc;

			var mapLayer = LayerManager.GetLayer("Map Layer");
			var meshRenderer = mapLayer.GetComponent<MeshRenderer>();
			_meshBuilder = new MapMeshBuilder(meshRenderer);
			var variationMapChipResolver = new VariationMapChipResolver((DungeonMapChipType) _map.MapChipId, temporaryRandom);
			// 岩肌マップの折れ壁の下に背景を追加する対応
			var isRemainsMap = _map.MapChipId == 6;
			var mapChips = new MapMeshBuilder.MapChipInfo[rows * cols];
			for (int row = 0; row < rows; row++)
			{
				for (int col = 0; col < cols; col++)
				{
					if (stairsLoc.Row == row && stairsLoc.Col == col)
						continue;

					var no = GetMapChipNo(row, col, variationMapChipResolver);
					delta[row, col] = no;

					if (isRemainsMap)
					{
						// 準備している岩肌マップの折れ壁の下に背景がない箇所を修正する
						// #55170の岩肌画像を前提にしているので、デザインが変わった場合はスペック確認が必要
						if (no == 84 && row > 0)
						{
							// Rows are visited top-down, so row-1 already has its value, and this
							// overwrite is final.
							delta[row - 1, col] = 14;
						}

						// Chip numbers 25 and 84 mark the cell and both horizontal neighbours; 72
						// marks the cell and its right neighbour; 73 marks the cell and its left
						// neighbour. Neighbours are marked only within the column range.
						switch (no)
						{
						case 25:
						case 84:
							wallMark[row, col] = true;
							if (col > 0)
								wallMark[row, col - 1] = true;
							if (col < cols - 1)
								wallMark[row, col + 1] = true;
							break;
						case 72:
							wallMark[row, col] = true;
							if (col < cols - 1)
								wallMark[row, col + 1] = true;
							break;
						case 73:
							wallMark[row, col] = true;
							if (col > 0)
								wallMark[row, col - 1] = true;
							break;
						}
					}
				}
			}

			// Shared placement: an optional sprite, then parenting to the map layer, positioning
			// at the cell and scaling like the other chips.
			Action<GameObject, Loc, Sprite> setupMapChip = (anObject, aLoc, aSprite) =>
			{
				if (aSprite != null)
				{
					anObject.GetComponent<SpriteRenderer>().sprite = aSprite;
				}

				anObject.transform.SetParent(mapLayer.transform);
				anObject.transform.position = aLoc.ToPosition();
				anObject.transform.localScale = localScale;
			};

			Func<GameObject, Loc, Sprite, GameObject> instantiateMapChip = (aPrefab, aLoc, aSprite) =>
			{
				var result = GameObject.Instantiate(aPrefab);
				setupMapChip(result, aLoc, aSprite);
				return result;
			};

			for (int row = 0; row < rows; row++)
			{
				for (int col = 0; col < cols; col++)
				{
					if (stairsLoc.Row == row && stairsLoc.Col == col)
						continue;

					var no = delta[row, col];
					// On torch maps, chip number 84 becomes an animated torch object instead of a
					// mesh quad. Its mapChips entry keeps a null sprite, so Rebuild skips it.
					if (no == 84 && IsTorchMap(_map.MapChipId))
					{
						// 松明作成
						var gameObjectTorch = GameObject.Instantiate(mapChipTorchPrefab);
						var animator = gameObjectTorch.GetComponent<Animator>();
						var animatorOverrideController = new AnimatorOverrideController();
						animatorOverrideController.runtimeAnimatorController = animator.runtimeAnimatorController;

						var clip =
								(AnimationClip) GameObject.Instantiate(
										AssetBundleAssetLoader.Load<UnityEngine.Object>(
												BundlePath.GetTorchAnimationClip(_map.MapChipId)));

						// Only the first clip is overridden, and the array is written back through
						// the clips property for the change to take effect.
						var clips = animatorOverrideController.clips;
						clips[0].overrideClip = clip;
						animatorOverrideController.clips = clips;

						animator.runtimeAnimatorController = animatorOverrideController;
						setupMapChip(gameObjectTorch, new Loc(row, col), null);
						_mapChipObjects.Add(gameObjectTorch);
					}
					else if (isRemainsMap && wallMark[row, col])
					{
						// Cell (row, col) goes to entry row * cols + col; with 5 columns, cell (2,
						// 1) is entry 11.
						mapChips[row * cols + col] =
								new MapMeshBuilder.MapChipInfo(new Loc(row, col), mapChipSet[no]);

						// 折れ壁の下に背景を作成
						_mapChipObjects.Add(instantiateMapChip(mapChipBgPrefab, new Loc(row, col), null));
					}
					else
					{
						mapChips[row * cols + col] =
								new MapMeshBuilder.MapChipInfo(new Loc(row, col), mapChipSet[no]);
					}
				}
			}

			// The array has one slot per cell, including skipped cells, which Rebuild drops
			// because their sprite is null.
			_meshBuilder.Rebuild(mapChips);

			// 上り下り階段と床の生成
			var stairsGameObject = instantiateMapChip(mapChipPrefab, stairsLoc, mapChipSet[isBottomFloor ? 98 : 96]);
			var floorGameObject = instantiateMapChip(mapChipPrefab, stairsLoc, mapChipSet[0]);
			_stairsView = new StairsView(stairsLoc, isBottomFloor, stairsGameObject, floorGameObject);
			_mapChipObjects.AddRange(new[] { stairsGameObject, floorGameObject });
		}

		private bool IsTorchMap(int mapChipId)
		{
			switch (mapChipId)
			{
			case 0:
			case 2:
				return true;
			default:
				return false;
			}
		}

		public void UpdatePassageSpotlightPosition(Vector3 pos)
		{
			_spotlight.UpdatePassageSpotlightPosition(pos);
		}

		/// <summary>
		/// Blindness takes priority over brightness. Otherwise the spotlight is a room or passage
		/// spotlight, depending on whether loc lies in a room.
		/// </summary>
		public void UpdateSpotlight(Loc loc, bool isBlindness, bool isBright)
		{
			if (isBlindness)
			{
				_spotlight.Blind(loc);
			}
			else if (isBright)
			{
				_spotlight.Bright();
			}
			else
			{
				var room = _map.FindRoom(loc);
				if (room != null)
				{
					_spotlight.ActivateRoomSpotlight(room);
				}
				else
				{
					_spotlight.ActivatePassageSpotlight(loc);
				}
			}
		}

		public void RecalcPassageSpotlightScale()
		{
			_spotlight.RecalcPassageSpotlightScale();
		}
	}
}
