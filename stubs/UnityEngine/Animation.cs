// Stand-in for the Unity engine (UnityEngine): the engine stand-in's animation — Animator, AnimatorStateInfo,
// RuntimeAnimatorController, StateMachineBehaviour, AnimationCurve and Keyframe. Unity's documented behaviour,
// only what the game calls. No clip runs: an Animator keeps its parameters and the name of its current state.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>What the animator's current state is, as GetCurrentAnimatorStateInfo gives it.</summary>
    public struct AnimatorStateInfo
    {
        private readonly string stateName;
        private readonly float time;

        internal AnimatorStateInfo(string stateName, float time)
        {
            this.stateName = stateName;
            this.time = time;
        }
    }

    /// <summary>Script on an animator state: Unity calls it as the state is entered, updated and left.</summary>
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    /// <summary>
    /// The controller asset: its states (the first added is the default state), the StateMachineBehaviours on
    /// each, and its transitions. Unity builds it in the editor; here the host's scene table builds it with
    /// AddState and AddTransition (those two are the host's, not Unity's). An Animator without one only keeps
    /// its parameters and the state Play names.
    /// </summary>
    public class RuntimeAnimatorController : Object
    {
        internal sealed class Transition
        {
            internal string from, to, condition;
            internal float exitTime;
        }

        internal readonly List<string> states = new List<string>();
        internal readonly Dictionary<string, StateMachineBehaviour[]> behaviours = new Dictionary<string, StateMachineBehaviour[]>();
        internal readonly List<Transition> transitions = new List<Transition>();

        internal string defaultState { get { return states.FirstOrDefault(); } }

        /// <summary>Adds a state and the behaviours on it.</summary>
        public RuntimeAnimatorController AddState(string state, params StateMachineBehaviour[] stateBehaviours)
        {
            if (!states.Contains(state)) { states.Add(state); }
            behaviours[state] = stateBehaviours ?? new StateMachineBehaviour[0];
            return this;
        }

        /// <summary>
        /// Adds a transition from a state (null: from any state) to another. It is taken when its condition holds
        /// (a trigger that is set, which it then consumes, or a bool parameter that is true; null: no condition)
        /// once the state has lasted exitTime seconds (negative: no exit time). It needs a condition or an exit time.
        /// </summary>
        public RuntimeAnimatorController AddTransition(string from, string to, string condition, float exitTime = -1f)
        {
            if (condition == null && exitTime < 0f) { throw new ArgumentException("A transition needs a condition or an exit time."); }
            transitions.Add(new Transition { from = from, to = to, condition = condition, exitTime = exitTime });
            return this;
        }
    }

    /// <summary>
    /// Keeps the parameters its transitions read (triggers stay set until a transition consumes them) and its current
    /// state. With a controller, it enters the default state at its first update, takes the controller's
    /// transitions and calls the states' behaviours (OnStateEnter, OnStateUpdate, OnStateExit). It updates at each
    /// physics step, as an animator in Unity's "Animate Physics" mode does. As in Unity, disabling the animator
    /// (or its object) resets its parameters and state.
    /// </summary>
    public class Animator : Behaviour
    {
        private static readonly List<Animator> all = new List<Animator>();

        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        private readonly HashSet<string> triggers = new HashSet<string>();
        [NonSerialized] private string state;
        [NonSerialized] private float stateTime;

        public Animator() { all.Add(this); }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public void SetTrigger(string name) { triggers.Add(name); }
        public void SetBool(string name, bool value) { bools[name] = value; }
        public void SetInteger(string name, int value) { }
        public void SetFloat(string name, float value) { }

        /// <summary>Goes to the state at once (leaving the current one, whose behaviours get OnStateExit).</summary>
        public void Play(string stateName)
        {
            RuntimeAnimatorController controller = runtimeAnimatorController;
            if (controller != null && controller.states.Count > 0 && !controller.states.Contains(stateName))
            {
                Debug.LogWarning("Animator.GotoState: State could not be found");
                return;
            }
            ChangeState(stateName);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(state, stateTime); }

        private void OnDisable()
        {
            bools.Clear();
            triggers.Clear();
            state = null;
            stateTime = 0f;
        }

        private StateMachineBehaviour[] BehavioursOf(string stateName)
        {
            RuntimeAnimatorController controller = runtimeAnimatorController;
            return controller != null && stateName != null && controller.behaviours.TryGetValue(stateName, out StateMachineBehaviour[] found) ? found : new StateMachineBehaviour[0];
        }

        private void Call(StateMachineBehaviour[] behaviours, Action<StateMachineBehaviour, AnimatorStateInfo> call)
        {
            AnimatorStateInfo info = GetCurrentAnimatorStateInfo(0);
            foreach (StateMachineBehaviour behaviour in behaviours)
            {
                try { call(behaviour, info); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        private void ChangeState(string next)
        {
            if (state != null) { Call(BehavioursOf(state), (b, info) => b.OnStateExit(this, info, 0)); }
            state = next;
            stateTime = 0f;
            Call(BehavioursOf(state), (b, info) => b.OnStateEnter(this, info, 0));
        }

        private bool Holds(string condition)
        {
            return condition == null || triggers.Contains(condition) || (bools.TryGetValue(condition, out bool on) && on);
        }

        private void Step(float dt)
        {
            RuntimeAnimatorController controller = runtimeAnimatorController;
            if (controller == null || controller.defaultState == null) { return; }
            if (state == null) { ChangeState(controller.defaultState); return; }
            stateTime += dt;
            var taken = controller.transitions.FirstOrDefault(t => (t.from == null ? t.to != state : t.from == state)
                && (t.exitTime < 0f || stateTime >= t.exitTime) && Holds(t.condition));
            if (taken != null)
            {
                if (taken.condition != null) { triggers.Remove(taken.condition); }
                ChangeState(taken.to);
            }
            else
            {
                Call(BehavioursOf(state), (b, info) => b.OnStateUpdate(this, info, 0));
            }
        }

        /// <summary>Advances the active animators that have a controller (called by the physics step).</summary>
        internal static void StepAll(float dt)
        {
            all.RemoveAll(a => a.destroyed);
            foreach (Animator animator in all.ToArray())
            {
                if (!animator.destroyed && animator.owner != null && animator.runtimeAnimatorController != null && animator.isActiveAndEnabled)
                {
                    animator.Step(dt);
                }
            }
        }
    }

    public struct Keyframe
    {
        public float time { get; set; }
        public float value { get; set; }
        public float inTangent { get; set; }
        public float outTangent { get; set; }
    }

    /// <summary>
    /// Evaluated as Unity does: a cubic Hermite curve between keys with their tangents (Keyframe(time, value) has
    /// flat tangents; Linear gives a straight line; an infinite tangent holds the value), clamped outside the
    /// keys. A curve with no keys evaluates to 0, as a serialized curve left empty does in Unity.
    /// </summary>
    [Serializable]
    public class AnimationCurve
    {
        private Keyframe[] keyframes = new Keyframe[0];

        public AnimationCurve() { }

        public float Evaluate(float time)
        {
            Keyframe[] k = keyframes;
            if (k == null || k.Length == 0) { return 0f; }
            if (time <= k[0].time) { return k[0].value; }
            if (time >= k[k.Length - 1].time) { return k[k.Length - 1].value; }
            int i = 1;
            while (k[i].time < time) { i++; }
            Keyframe a = k[i - 1], b = k[i];
            float dt = b.time - a.time;
            if (dt <= 0f) { return b.value; }
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) { return a.value; }
            float s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * dt * a.outTangent
                + (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * dt * b.inTangent;
        }
    }
}
