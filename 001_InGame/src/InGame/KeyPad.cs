using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace InGame
{
    /// <summary>
    /// The dungeon page's on-screen controls: eight direction buttons, attack, step, items and menu. A press
    /// waits here until the player's turn takes it. In the tutorial a marker points at the button to press
    /// next.
    /// </summary>
    public class KeyPad : MonoBehaviour
    {
        public enum Command
        {
            North,
            NorthEast,
            East,
            SouthEast,
            South,
            SouthWest,
            West,
            NorthWest,
            Attack,
            Step,
            Item,
            Menu,
        }

        [SerializeField] Button _northButton;
        [SerializeField] Button _northEastButton;
        [SerializeField] Button _eastButton;
        [SerializeField] Button _southEastButton;
        [SerializeField] Button _southButton;
        [SerializeField] Button _southWestButton;
        [SerializeField] Button _westButton;
        [SerializeField] Button _northWestButton;
        [SerializeField] Button _attackButton;
        [SerializeField] Button _stepButton;
        [SerializeField] Button _itemButton;
        [SerializeField] Button _menuButton;

        readonly List<Command> _pressed = new List<Command>();
        GameObject _navigation;

        void Awake()
        {
            _northButton = Bind(_northButton, nameof(_northButton), Command.North);
            _northEastButton = Bind(_northEastButton, nameof(_northEastButton), Command.NorthEast);
            _eastButton = Bind(_eastButton, nameof(_eastButton), Command.East);
            _southEastButton = Bind(_southEastButton, nameof(_southEastButton), Command.SouthEast);
            _southButton = Bind(_southButton, nameof(_southButton), Command.South);
            _southWestButton = Bind(_southWestButton, nameof(_southWestButton), Command.SouthWest);
            _westButton = Bind(_westButton, nameof(_westButton), Command.West);
            _northWestButton = Bind(_northWestButton, nameof(_northWestButton), Command.NorthWest);
            _attackButton = Bind(_attackButton, nameof(_attackButton), Command.Attack);
            _stepButton = Bind(_stepButton, nameof(_stepButton), Command.Step);
            _itemButton = Bind(_itemButton, nameof(_itemButton), Command.Item);
            _menuButton = Bind(_menuButton, nameof(_menuButton), Command.Menu);
        }

        /// <summary>
        /// Listens to a button, making it first when the page gives none.
        /// </summary>
        Button Bind(Button button, string name, Command command)
        {
            if (button == null)
            {
                var child = new GameObject(name);
                child.transform.SetParent(transform, false);
                button = child.AddComponent<Button>();
            }
            button.onClick.AddListener(() => Press(command));
            return button;
        }

        public void Press(Command command)
        {
            _pressed.Add(command);
        }

        /// <summary>
        /// The presses since the last call, in order.
        /// </summary>
        public Command[] TakeCommands()
        {
            var commands = _pressed.ToArray();
            _pressed.Clear();
            return commands;
        }

        /// <summary>
        /// Points at the item button, which sits on the other side for a left-handed player.
        /// </summary>
        public void StartNavigationItemButton(bool isLeftHanded)
        {
            ShowNavigation(_itemButton, isLeftHanded);
        }

        public void CancelNavigationItemButton()
        {
            HideNavigation();
        }

        public void StartNavigationAttackButton()
        {
            ShowNavigation(_attackButton, false);
        }

        void ShowNavigation(Button target, bool isMirrored)
        {
            if (_navigation == null)
            {
                _navigation = new GameObject("Navigation");
            }
            _navigation.transform.SetParent(target.transform, false);
            _navigation.transform.localScale = new Vector3(isMirrored ? -1f : 1f, 1f, 1f);
            _navigation.SetActive(true);
        }

        void HideNavigation()
        {
            if (_navigation != null)
            {
                _navigation.SetActive(false);
            }
        }
    }
}
