/*
 * Turns the enemy to face the player, restarts its walk animation and logs a conversation line
 * with its name. No record override is defined here.
 */
using System.Collections;

namespace InGame {
    public class ActPlayerTalkTo : ActPlayerBase {
        private Enemy _enemy;

        public ActPlayerTalkTo(Player player, Enemy enemy)
            : base(player) {
            _enemy = enemy;
        }

        protected override IEnumerator Run(MainSystem sys) {
            _enemy.TurnAround(Player);
            _enemy.PlayWalk();
            sys.Message(string.Format("{0} との会話", _enemy.Name));
            yield break;
        }
    }
}
