// The studio framework's FsmAction, written from its callers: the base of what FsmState.AddAction()
// takes (FsmDelegateAction, TimedWaitActionDelegate, TimedWaitActionAnonymous). The Fsm calls
// OnEnter when the owner state is entered, OnUpdate on each Fsm.Update() while it is current, and
// OnExit when it is left.
namespace Common.Fsm.Action
{
    public abstract class FsmAction
    {
        protected readonly FsmState owner;

        protected FsmAction(FsmState owner)
        {
            this.owner = owner;
        }

        public abstract void OnEnter();

        public abstract void OnUpdate();

        public abstract void OnExit();
    }
}
