// The studio framework's QueryName, written from its callers: names of queries answered through
// QuerySystem. Other names are written as string literals by the callers.
namespace Common.Query
{
    public static class QueryName
    {
        public const string GameIsPaused = "GameIsPaused";
    }
}
