// Stand-in for the copy of MiniJSON inside the Facebook SDK: only the members the game calls.
// Same behaviour as MiniJSON.Json (stubs/MiniJSON/Json.cs), which does the work.
namespace Facebook.MiniJSON
{
    public static class Json
    {
        /// <summary>See global::MiniJSON.Json.Deserialize.</summary>
        public static object Deserialize(string json)
        {
            return global::MiniJSON.Json.Deserialize(json);
        }

        /// <summary>See global::MiniJSON.Json.Serialize.</summary>
        public static string Serialize(object obj)
        {
            return global::MiniJSON.Json.Serialize(obj);
        }
    }
}
