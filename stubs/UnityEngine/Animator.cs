// Stand-in for the Unity engine: Animator, AnimatorOverrideController, StateMachineBehaviour and their value types.
// Nothing animates here: parameters and triggers are accepted and no state machine runs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
    }

    public class AnimationClipPair
    {
        public AnimationClip originalClip;
        public AnimationClip overrideClip;
    }

    public class Animator : Behaviour
    {
        [SerializeField] private RuntimeAnimatorController m_Controller;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => m_Controller;
            set => m_Controller = value;
        }

        public void SetTrigger(string name)
        {
        }

        public void ResetTrigger(string name)
        {
        }

        public void SetFloat(string name, float value)
        {
        }

        public void SetBool(string name, bool value)
        {
        }

        public void Update(float deltaTime)
        {
        }
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        private RuntimeAnimatorController m_Controller;
        private AnimationClipPair[] m_Clips = new AnimationClipPair[0];

        public AnimatorOverrideController()
        {
        }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => m_Controller;
            set
            {
                m_Controller = value;
                var source = value == null ? new AnimationClip[0] : value.animationClips;
                // Each pair starts with its override set to the original clip; Unity gives null
                // for a clip not overridden.
                m_Clips = Array.ConvertAll(source, c => new AnimationClipPair { originalClip = c, overrideClip = c });
            }
        }

        public AnimationClipPair[] clips
        {
            get => m_Clips;
            // The array is kept as given, not matched to the controller's clips as in Unity.
            set => m_Clips = value ?? new AnimationClipPair[0];
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
        {
        }
    }
}
