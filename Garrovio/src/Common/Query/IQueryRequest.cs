// The studio framework's IQueryRequest, written from its callers: the first argument a query
// resolver receives. No resolver reads anything from it.
namespace Common.Query
{
    public interface IQueryRequest
    {
    }
}
