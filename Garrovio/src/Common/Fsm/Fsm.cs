// The studio framework's Fsm, written from its callers (the gameplay logics, the tutorials, the top bar,
// the server data handler, BezierAI): a flat state machine. States are added by name, each with its
// actions and its event -> state transitions; global transitions apply from any state. Its owner
// calls Update() every frame and SendEvent() whenever something happens.
using System.Collections.Generic;
using Common.Fsm.Action;
using Common.Utils;

namespace Common.Fsm
{
    public class Fsm
    {
        private readonly string name;
        private readonly Dictionary<string, FsmState> states = new Dictionary<string, FsmState>();
        private readonly Dictionary<string, FsmState> globalTransitions = new Dictionary<string, FsmState>();
        private readonly Queue<string> pendingEvents = new Queue<string>();

        private FsmState currentState;
        private bool isChangingState;
        private int stateChanges;

        public Fsm(string name)
        {
            this.name = name;
        }

        public FsmState AddState(string stateName)
        {
            FsmState state = new FsmState(stateName, this);
            states.Add(stateName, state);
            return state;
        }

        /// <summary>
        /// A transition taken on eventId from any state that has no transition of its own for it.
        /// </summary>
        public void AddGlobalTransition(string eventId, FsmState state)
        {
            globalTransitions.Add(eventId, state);
        }

        /// <summary>
        /// Enters the named state (leaving the current one, if any).
        /// </summary>
        public void Start(string stateName)
        {
            FsmState state;
            states.TryGetValue(stateName, out state);
            Assertion.AssertNotNull(state, string.Format("Fsm::Start {0} has no state {1}\n", name, stateName));

            isChangingState = true;
            try
            {
                ChangeState(state);
                ProcessPendingEvents();
            }
            finally
            {
                isChangingState = false;
                pendingEvents.Clear();
            }
        }

        /// <summary>
        /// Updates the actions of the current state in the order they were added. Once one of them
        /// makes the machine change state, the rest are not updated this frame.
        /// </summary>
        public void Update()
        {
            if (currentState == null)
            {
                return;
            }

            int changes = stateChanges;
            List<FsmAction> actions = currentState.GetActions();
            for (int i = 0; i < actions.Count; ++i)
            {
                actions[i].OnUpdate();
                if (stateChanges != changes)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Takes the current state's transition for eventId, else the global one; an event with
        /// neither is ignored with a warning. The state is left (OnExit of its actions) and the
        /// next one entered (OnEnter of its actions). An event sent while a state is being left or
        /// entered (e.g. from OnEnter) is taken once that change is complete, in the order sent.
        /// </summary>
        public void SendEvent(string eventId)
        {
            pendingEvents.Enqueue(eventId);
            if (isChangingState)
            {
                return;
            }

            isChangingState = true;
            try
            {
                ProcessPendingEvents();
            }
            finally
            {
                isChangingState = false;
                pendingEvents.Clear();
            }
        }

        public FsmState GetCurrentState()
        {
            return currentState;
        }

        private void ProcessPendingEvents()
        {
            while (pendingEvents.Count > 0)
            {
                string eventId = pendingEvents.Dequeue();

                FsmState next = null;
                if (currentState != null)
                {
                    next = currentState.GetTransition(eventId);
                }
                if (next == null && eventId != null)
                {
                    globalTransitions.TryGetValue(eventId, out next);
                }

                if (next == null)
                {
                    UnityEngine.Debug.LogWarning(string.Format("Fsm::SendEvent {0} ignores {1} in state {2}\n",
                        name, eventId, currentState != null ? currentState.GetName() : "(none)"));
                    continue;
                }

                ChangeState(next);
            }
        }

        private void ChangeState(FsmState next)
        {
            if (currentState != null)
            {
                currentState.Exit();
            }

            currentState = next;
            ++stateChanges;
            currentState.Enter();
        }
    }
}
