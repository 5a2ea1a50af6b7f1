// The studio framework's IMutableQueryResult, written from its callers: where a query resolver
// puts its answer.
namespace Common.Query
{
    public interface IMutableQueryResult
    {
        void Set(object value);
    }
}
