/*
 * Labels the minimap legend, and places and resizes a separate minimap layer found by name.
 * UpdateLayout must run before ShowMinimapInfo or HideMinimapInfo, because it is the only place
 * that assigns the layer reference. Showing the info panel enlarges the layer to 1.5 times its
 * size and prints the dungeon name and floor; hiding the panel restores scale 1.
 */
using System.Collections.Generic;
using InGame;
using WelneLio.UI.Controls;
using BrateVo.DotRike.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UO = UnityEngine.Object;

namespace BrateVo.DotRike.Pages.Dungeon
{
    public class DungeonMiniMapView : CommonView
    {
        private GameObject _minimapLayer;

        [SerializeField]
        private GameObject _minimapInfoLayer;
        [SerializeField]
        private List<Text> _iconTexts;
        [SerializeField]
        private Text _dungeonNameText;
        [SerializeField]
        private Text _dungeonFloorText;

        /// <summary>
        /// The legend texts are matched by position, so the serialized list needs at least six
        /// entries in this order.
        /// </summary>
        Text PlayerText { get { return _iconTexts[0]; } }
        Text EnemyText { get { return _iconTexts[1]; } }
        Text ItemText { get { return _iconTexts[2]; } }
        Text TrapText { get { return _iconTexts[3]; } }
        Text StairsText { get { return _iconTexts[4]; } }
        Text WaterText { get { return _iconTexts[5]; } }

        protected override void StartInternal()
        {
            base.StartInternal();
            PlayerText.text = TermDefinition.DungeonPage.MiniMap_Player;
            EnemyText.text = TermDefinition.DungeonPage.MiniMap_Enemy;
            ItemText.text = TermDefinition.DungeonPage.MiniMap_Item;
            TrapText.text = TermDefinition.DungeonPage.MiniMap_Trap;
            StairsText.text = TermDefinition.DungeonPage.MiniMap_Stairs;
            WaterText.text = TermDefinition.DungeonPage.MiniMap_Water;

            _minimapInfoLayer.SetActive(false);
        }

        public void UpdateLayout()
        {
            _minimapLayer = LayerManager.GetLayer("Minimap Layer");

            var rectTransform2 = _minimapLayer.GetComponent<RectTransform>();
            rectTransform2.transform.localPosition = Vector3.zero;
            // Anchoring both corners at (0, 1) pins the layer to its parent's top-left corner. The
            // anchored position then puts it 160 units below that corner.
            rectTransform2.anchorMin = Vector2.up;
            rectTransform2.anchorMax = Vector2.up;
            rectTransform2.anchoredPosition = new Vector3(0, -160);
        }

        public void ShowMinimapInfo(string dungeonName, int floorNumber, int floorCount)
        {
            _minimapInfoLayer.SetActive(true);
            _minimapLayer.transform.localScale = new Vector3(1.5f, 1.5f, 1);
            _dungeonNameText.text = dungeonName;
            // Floor 3 of 10 gives 3F followed by a smaller / 10F.
            _dungeonFloorText.text = string.Format("{0}F <size=20>/ {1}F</size>", floorNumber, floorCount);
        }
        
        public void HideMinimapInfo()
        {
            _minimapInfoLayer.SetActive(false);
            _minimapLayer.transform.localScale = Vector3.one;
        }
    }
}
