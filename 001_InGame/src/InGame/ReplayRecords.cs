/*
 * Sequential cursor over a run's player actions, with Stay and Sleep actions dropped at
 * construction, so HasNext, Next, Peek and RemainingCount see only the other actions.
 */
using System.Linq;

namespace InGame {
  public class ReplayRecords {
    int _index;
    PlayerActRecord[] _playerActRecords;

    public int RemainingCount => _playerActRecords.Length - _index;

    public ReplayRecords(PlayerActRecord[] playerActRecords) {
      _index = 0;
      _playerActRecords = playerActRecords.Where(e => e.Type != PlayerActType.Stay && e.Type != PlayerActType.Sleep).ToArray();
    }

    public bool HasNext() {
      return _index < _playerActRecords.Length;
    }

    public PlayerActRecord Next() {
      Assert.IsTrue(HasNext());
      return _playerActRecords[_index++];
    }

    /// <summary>
    /// Same assertion as Next, but the index is not advanced.
    /// </summary>
    public PlayerActRecord Peek() {
      Assert.IsTrue(HasNext());
      return _playerActRecords[_index];
    }
  }
}
