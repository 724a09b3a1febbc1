// Stand-in for the Unity engine: Animator, AnimatorOverrideController, Animation, StateMachineBehaviour and their
// value types. Nothing animates here: parameters and triggers are kept as set, and no state machine runs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public int fullPathHash { get; internal set; }

        public int shortNameHash { get; internal set; }

        public float normalizedTime { get; internal set; }

        public float length { get; internal set; }

        public float speed { get; internal set; }

        public bool loop { get; internal set; }

        public bool IsName(string name) => false;

        public bool IsTag(string tag) => false;
    }

    public class AnimationClipPair
    {
        public AnimationClip originalClip;
        public AnimationClip overrideClip;
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, object> m_Parameters = new Dictionary<string, object>();
        private readonly HashSet<string> m_Triggers = new HashSet<string>();
        [SerializeField] private RuntimeAnimatorController m_Controller;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => m_Controller;
            set => m_Controller = value;
        }

        public float speed { get; set; } = 1f;

        public bool applyRootMotion { get; set; }

        public bool isInitialized => (object)m_Controller != null;

        public int layerCount => 1;

        public void SetTrigger(string name) => m_Triggers.Add(name);

        public void SetTrigger(int id) => SetTrigger(id.ToString());

        public void ResetTrigger(string name) => m_Triggers.Remove(name);

        public void ResetTrigger(int id) => ResetTrigger(id.ToString());

        /// <summary>Whether the trigger is set and not reset (no state machine consumes it here).</summary>
        internal bool IsTriggerSet(string name) => m_Triggers.Contains(name);

        public void SetFloat(string name, float value) => m_Parameters[name] = value;

        public float GetFloat(string name) => m_Parameters.TryGetValue(name, out var v) && v is float f ? f : 0f;

        public void SetBool(string name, bool value) => m_Parameters[name] = value;

        public bool GetBool(string name) => m_Parameters.TryGetValue(name, out var v) && v is bool b && b;

        public void SetInteger(string name, int value) => m_Parameters[name] = value;

        public int GetInteger(string name) => m_Parameters.TryGetValue(name, out var v) && v is int i ? i : 0;

        public static int StringToHash(string name) => name.GetHashCode();

        public void Play(string stateName)
        {
        }

        public void Play(string stateName, int layer)
        {
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
        }

        public void Rebind()
        {
        }

        public void Update(float deltaTime)
        {
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { normalizedTime = 1f };

        public bool IsInTransition(int layerIndex) => false;
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        private RuntimeAnimatorController m_Controller;
        private AnimationClipPair[] m_Clips = new AnimationClipPair[0];

        public AnimatorOverrideController()
        {
        }

        public AnimatorOverrideController(RuntimeAnimatorController controller)
        {
            runtimeAnimatorController = controller;
        }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => m_Controller;
            set
            {
                m_Controller = value;
                var source = value == null ? new AnimationClip[0] : value.animationClips;
                m_Clips = Array.ConvertAll(source, c => new AnimationClipPair { originalClip = c, overrideClip = c });
            }
        }

        public AnimationClipPair[] clips
        {
            get => m_Clips;
            set => m_Clips = value ?? new AnimationClipPair[0];
        }

        public AnimationClip this[string name]
        {
            get
            {
                foreach (var p in m_Clips)
                {
                    if ((object)p.originalClip != null && p.originalClip.name == name)
                    {
                        return p.overrideClip;
                    }
                }
                return null;
            }
            set
            {
                foreach (var p in m_Clips)
                {
                    if ((object)p.originalClip != null && p.originalClip.name == name)
                    {
                        p.overrideClip = value;
                    }
                }
            }
        }

        public int overridesCount => m_Clips.Length;
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
        {
        }

        public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash)
        {
        }
    }
}
