/*
 * Each button is bound once, on Awake, to its command; a click, or a Press call from MainSystem's
 * key reading, adds that command to a list, and MainSystem's player turn drains the list with
 * TakeCommands and turns each command into a request or a dialog. One marker object is made on
 * first use and moved under whichever button the tutorial points at; hiding only deactivates it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace InGame
{
    /// <summary>
    /// The dungeon page's on-screen controls: eight direction buttons, attack, step, items, menu and shoot. A press
    /// waits here until the player's turn takes it. In the tutorial a marker points at the button to press
    /// next.
    /// </summary>
    public class KeyPad : MonoBehaviour
    {
        /// <summary>
        /// OnKeyPadCommand maps each value: the eight directions to moves, the rest to acts or
        /// dialogs.
        /// </summary>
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
            Shoot,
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
        [SerializeField] Button _shootButton;

        /// <summary>
        /// Duplicates are kept, so two taps of North before the turn reads them queue two moves.
        /// </summary>
        readonly List<Command> _pressed = new List<Command>();
        /// <summary>
        /// Null until the first ShowNavigation; hiding before that does nothing.
        /// </summary>
        GameObject _navigation;

        void Awake()
        {
            Bind(_northButton, Command.North);
            Bind(_northEastButton, Command.NorthEast);
            Bind(_eastButton, Command.East);
            Bind(_southEastButton, Command.SouthEast);
            Bind(_southButton, Command.South);
            Bind(_southWestButton, Command.SouthWest);
            Bind(_westButton, Command.West);
            Bind(_northWestButton, Command.NorthWest);
            Bind(_attackButton, Command.Attack);
            Bind(_stepButton, Command.Step);
            Bind(_itemButton, Command.Item);
            Bind(_menuButton, Command.Menu);
            Bind(_shootButton, Command.Shoot);
        }

        void Bind(Button button, Command command)
        {
            // The lambda captures this call's command, so each button sends its own value.
            button.onClick.AddListener(() => Press(command));
        }

        public void Press(Command command)
        {
            // MainSystem's key reading also presses Item, Menu and Shoot here, so those keys open
            // the same dialogs as the buttons.
            _pressed.Add(command);
        }

        /// <summary>
        /// The presses since the last call, in order.
        /// </summary>
        public Command[] TakeCommands()
        {
            // The array is copied before clearing, so the caller's commands survive the Clear.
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
            // Passing false keeps the marker's local placement, so it sits at the same spot
            // relative to every button.
            _navigation.transform.SetParent(target.transform, false);
            // An x scale of -1 mirrors the marker.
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
