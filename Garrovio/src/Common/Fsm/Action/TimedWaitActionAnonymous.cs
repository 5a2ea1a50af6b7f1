// The studio framework's TimedWaitActionAnonymous, written from its callers: a timed wait (see
// TimedWaitAction) that sends an event to the owner state's Fsm when the time is up.
namespace Common.Fsm.Action
{
    public class TimedWaitActionAnonymous : TimedWaitAction
    {
        private string finishEvent;

        public TimedWaitActionAnonymous(FsmState owner, int frameDelta) : base(owner, frameDelta)
        {
        }

        /// <summary>
        /// Starts waiting for duration milliseconds, then sends finishEvent.
        /// </summary>
        public void Init(int duration, string finishEvent)
        {
            this.finishEvent = finishEvent;
            StartWait(duration);
        }

        protected override void OnTimeout()
        {
            owner.SendEvent(finishEvent);
        }
    }
}
