// The studio framework's FsmState, written from its callers: a named state of an Fsm, created by
// Fsm.AddState(), holding its actions and its event -> state transitions.
using System.Collections.Generic;
using Common.Fsm.Action;

namespace Common.Fsm
{
    public class FsmState
    {
        private readonly string name;
        private readonly Fsm owner;
        private readonly Dictionary<string, FsmState> transitions = new Dictionary<string, FsmState>();
        private readonly List<FsmAction> actions = new List<FsmAction>();

        internal FsmState(string name, Fsm owner)
        {
            this.name = name;
            this.owner = owner;
        }

        public string GetName()
        {
            return name;
        }

        public void AddTransition(string eventId, FsmState state)
        {
            transitions.Add(eventId, state);
        }

        /// <summary>
        /// Actions are entered, updated and exited in the order they were added.
        /// </summary>
        public void AddAction(FsmAction action)
        {
            actions.Add(action);
        }

        /// <summary>
        /// Sends the event to the Fsm that owns this state.
        /// </summary>
        public void SendEvent(string eventId)
        {
            owner.SendEvent(eventId);
        }

        internal FsmState GetTransition(string eventId)
        {
            FsmState state = null;
            if (eventId != null)
            {
                transitions.TryGetValue(eventId, out state);
            }
            return state;
        }

        internal List<FsmAction> GetActions()
        {
            return actions;
        }

        internal void Enter()
        {
            for (int i = 0; i < actions.Count; ++i)
            {
                actions[i].OnEnter();
            }
        }

        internal void Exit()
        {
            for (int i = 0; i < actions.Count; ++i)
            {
                actions[i].OnExit();
            }
        }
    }
}
