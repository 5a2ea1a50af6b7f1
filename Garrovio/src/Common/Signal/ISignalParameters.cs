// The studio framework's ISignalParameters, written from its callers: what a Signal listener
// receives, the values the dispatcher added with Signal.AddParameter.
namespace Common.Signal
{
    public interface ISignalParameters
    {
        /// <summary>
        /// The value added under key, as it was added (callers cast it back); null when none was.
        /// </summary>
        object GetParameter(string key);
    }
}
