using System.Collections.Generic;
using UnityEngine;

namespace InGame
{
    /// <summary>
    /// The darkness over a floor: a lit room shows whole, on a passage a circle of light follows the player,
    /// a blind player sees only his own cell, and a bright floor shows everything.
    /// </summary>
    public class MapSpotlight
    {
        /// <summary>The passage light reaches this many cells around the player.</summary>
        const float PassageSpotlightCells = 1.5f;

        readonly Dictionary<int, GameObject> _roomMasks = new Dictionary<int, GameObject>();
        readonly GameObject _root;
        readonly GameObject _passageSpotlight;
        readonly GameObject _blindMask;

        public MapSpotlight(int rows, int cols, Room[] rooms)
        {
            _root = new GameObject("Spotlight");
            var layer = LayerManager.GetLayer("Map Layer");
            if (layer != null)
            {
                _root.transform.SetParent(layer.transform, false);
            }
            foreach (var room in rooms)
            {
                var mask = new GameObject("RoomMask" + room.Id);
                mask.transform.SetParent(_root.transform, false);
                mask.transform.position = new Loc(room.Row, room.Col).ToPosition();
                _roomMasks[room.Id] = mask;
            }
            _passageSpotlight = new GameObject("PassageSpotlight");
            _passageSpotlight.transform.SetParent(_root.transform, false);
            _blindMask = new GameObject("BlindMask");
            _blindMask.transform.SetParent(_root.transform, false);
            _blindMask.SetActive(false);
            RecalcPassageSpotlightScale();
        }

        public void UpdatePassageSpotlightPosition(Vector3 position)
        {
            _passageSpotlight.transform.position = position;
        }

        /// <summary>
        /// Only the player's own cell stays lit.
        /// </summary>
        public void Blind(Loc loc)
        {
            SetRoomMasks(null);
            _passageSpotlight.SetActive(false);
            _blindMask.SetActive(true);
            _blindMask.transform.position = loc.ToPosition();
        }

        /// <summary>
        /// The whole floor is lit.
        /// </summary>
        public void Dispose()
        {
            Object.Destroy(_root);
        }

        public void Bright()
        {
            foreach (var mask in _roomMasks.Values)
            {
                mask.SetActive(false);
            }
            _passageSpotlight.SetActive(false);
            _blindMask.SetActive(false);
        }

        public void ActivateRoomSpotlight(Room room)
        {
            SetRoomMasks(room);
            _passageSpotlight.SetActive(false);
            _blindMask.SetActive(false);
        }

        public void ActivatePassageSpotlight(Loc loc)
        {
            SetRoomMasks(null);
            _passageSpotlight.SetActive(true);
            _blindMask.SetActive(false);
            UpdatePassageSpotlightPosition(loc.ToPosition());
        }

        /// <summary>
        /// Fits the passage light to the chip size, which changes with the number of columns shown.
        /// </summary>
        public void RecalcPassageSpotlightScale()
        {
            var size = Config.ActualMapChipSize * PassageSpotlightCells * 2f;
            _passageSpotlight.transform.localScale = new Vector3(size, size, 1f);
        }

        /// <summary>
        /// Every room but the lit one stays masked.
        /// </summary>
        void SetRoomMasks(Room litRoom)
        {
            foreach (var pair in _roomMasks)
            {
                pair.Value.SetActive(litRoom == null || pair.Key != litRoom.Id);
            }
        }
    }
}
