// The studio framework's FsmDelegateAction, written from its callers: an action whose enter, update
// and exit are given as delegates taking the owner state; update and exit may be left out or null.
namespace Common.Fsm.Action
{
    public class FsmDelegateAction : FsmAction
    {
        private readonly System.Action<FsmState> onEnter;
        private readonly System.Action<FsmState> onUpdate;
        private readonly System.Action<FsmState> onExit;

        public FsmDelegateAction(FsmState owner, System.Action<FsmState> onEnter,
            System.Action<FsmState> onUpdate = null, System.Action<FsmState> onExit = null) : base(owner)
        {
            this.onEnter = onEnter;
            this.onUpdate = onUpdate;
            this.onExit = onExit;
        }

        public override void OnEnter()
        {
            if (onEnter != null)
            {
                onEnter(owner);
            }
        }

        public override void OnUpdate()
        {
            if (onUpdate != null)
            {
                onUpdate(owner);
            }
        }

        public override void OnExit()
        {
            if (onExit != null)
            {
                onExit(owner);
            }
        }
    }
}
