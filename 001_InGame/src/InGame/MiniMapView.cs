using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using UnityEngine;

namespace InGame
{
    /// <summary>
    /// The minimap of a floor: every explored cell gets the minimap chip its surroundings call for, and the
    /// stairs show while the floor shows them. It follows the floor's mapping model.
    /// </summary>
    public class MiniMapView : IDisposable
    {
        readonly MapModel _map;
        readonly CompositeDisposable _disposables = new CompositeDisposable();
        readonly Dictionary<Loc, MapChipUtils.MiniMapId?> _chips = new Dictionary<Loc, MapChipUtils.MiniMapId?>();
        readonly GameObject _root;
        readonly GameObject _stairs;

        public MiniMapView(MapModel map)
        {
            _map = map;
            _root = new GameObject("MiniMap");
            var layer = LayerManager.GetLayer("Minimap Layer");
            if (layer != null)
            {
                _root.transform.SetParent(layer.transform, false);
            }
            _stairs = new GameObject("MiniMapStairs");
            _stairs.transform.SetParent(_root.transform, false);

            _disposables.Add(map.MappingModel.Visited.Subscribe(DrawCell));
            _disposables.Add(map.MappingModel.RoomVisited.Subscribe(DrawRoom));
            _disposables.Add(map.MappingModel.Cleared.Subscribe(_ => _chips.Clear()));

            // A restored floor shows what was explored before.
            foreach (var room in map.Rooms)
            {
                if (map.MappingModel.IsVisitedRoom(room.Id))
                {
                    DrawRoom(room.Id);
                }
            }
            for (var row = 0; row < map.Rows; row++)
            {
                for (var col = 0; col < map.Cols; col++)
                {
                    var loc = new Loc(row, col);
                    if (map.MappingModel.IsVisitedPassage(loc))
                    {
                        DrawCell(loc);
                    }
                }
            }
        }

        public void ShowStairs()
        {
            _stairs.SetActive(true);
        }

        public void HideStairs()
        {
            _stairs.SetActive(false);
        }

        public void Dispose()
        {
            _disposables.Dispose();
            UnityEngine.Object.Destroy(_root);
        }

        void DrawRoom(int roomId)
        {
            foreach (var loc in _map.Rooms[roomId].Range())
            {
                DrawCell(loc);
            }
        }

        /// <summary>
        /// A chip is picked from the cell's 3x3 window: a neighbour of another kind (a wall next to floor, dry
        /// land next to water) counts as an edge.
        /// </summary>
        void DrawCell(Loc loc)
        {
            var data = _map.MapData[loc.Row, loc.Col];
            if (data == '#')
            {
                return;
            }
            var neighbors = new int[9];
            var i = 0;
            for (var dr = -1; dr <= 1; dr++)
            {
                for (var dc = -1; dc <= 1; dc++)
                {
                    var neighbor = new Loc(loc.Row + dr, loc.Col + dc);
                    var isEdge = data == '~' ? !_map.IsWaterCell(neighbor) : _map.IsWallCell(neighbor);
                    neighbors[i++] = isEdge ? 1 : 0;
                }
            }
            _chips[loc] = MapChipUtils.GetMiniMapFloorChipNo(neighbors, data);
        }
    }
}
