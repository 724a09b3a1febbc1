using UnityEngine;

namespace BrateVo.DotRike
{
    /// <summary>
    /// Animatorでランダムにアニメーションを選択するためのスクリプト
    /// </summary>
    public class RandomAnimationBehaviour : StateMachineBehaviour
    {
        /// <summary>
        /// On state enter
        /// </summary>
        /// <param name="animator">Animator</param>
        /// <param name="stateInfo">State information</param>
        /// <param name="layerIndex">Layer index</param>
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Random.value lies in [0, 1], so transitions keyed on "rate" can split that range
            // into weighted choices, e.g. rate < 0.3 for a 30% branch.
            animator.SetFloat("rate", Random.value);
        }

        /// <summary>
        /// On state machine enter
        /// </summary>
        /// <param name="animator">Animator</param>
        /// <param name="stateMachinePathHash">State machine path hash</param>
        public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
        {
            // Entering a sub state machine rolls a fresh value as well, so its entry transitions
            // see a new pick and not one left from the last state.
            animator.SetFloat("rate", Random.value);
        }
    }
}
