// The studio framework's TimedWaitActionDelegate, written from its callers: a timed wait (see
// TimedWaitAction) that calls a delegate with the owner state when the time is up.
namespace Common.Fsm.Action
{
    public class TimedWaitActionDelegate : TimedWaitAction
    {
        private readonly System.Action<FsmState> onTimeout;

        public TimedWaitActionDelegate(FsmState owner, int frameDelta, System.Action<FsmState> onTimeout)
            : base(owner, frameDelta)
        {
            this.onTimeout = onTimeout;
        }

        /// <summary>
        /// Starts waiting for duration milliseconds.
        /// </summary>
        public void Init(int duration)
        {
            StartWait(duration);
        }

        protected override void OnTimeout()
        {
            onTimeout(owner);
        }
    }
}
