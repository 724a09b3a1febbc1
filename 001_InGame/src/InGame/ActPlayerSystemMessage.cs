/*
 * Shows a message wrapped by MessageManager.MessageSystem and holds for 1.5 seconds. Its record is
 * PlayerActRecord.Discard rather than a typed record carrying a facing, unlike the other acts
 * here.
 */
using System.Collections;
using UnityEngine;

namespace InGame {
    public class ActPlayerSystemMessage : ActPlayerBase {
        private string _message;

        public ActPlayerSystemMessage(Player player, string message)
            : base(player) {
            _message = message;
        }

        protected override IEnumerator Run(MainSystem sys) {
            sys.Message(MessageManager.MessageSystem(_message));
            yield return new WaitForSeconds(1.5f);
        }

        public override PlayerActRecord ToPlayerActRecord() {
            return PlayerActRecord.Discard;
        }
    }
}
