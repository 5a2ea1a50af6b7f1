/*
 * Holds a serializable list of PoolItem entries and converts it to and from MiniJSON's dictionary
 * form under the single "Items" key; Clone builds a new list so adding or removing items in the
 * copy leaves the source list unchanged.
 */
using System.Collections.Generic;

namespace Garrovio
{
    [System.Serializable]
    public class PoolItemData : IPoolItemData
    {
        public const string ITEMS = "Items";
        public List<PoolItem> Items;

        public PoolItemData()
        {
            Items = new List<PoolItem>();
        }

        public PoolItemData Clone()
        {
            return From(this);
        }

        public Dictionary<string, object> ToDictionary()
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            // Each PoolItem becomes its own dictionary, giving the list shape that From(string)
            // reads back.
            dict.Add(ITEMS, Items.ConvertAll(i => i.ToDictionary()));
            return dict;
        }

        public static PoolItemData From(string jsonString)
        {
            var dict = (Dictionary<string, object>)MiniJSON.Json.Deserialize(jsonString);
            // The JSON root must be an object holding "Items"; an empty list yields an empty pool.
            Assertion.Assert(dict.ContainsKey(ITEMS));
            var pool = new PoolItemData();

            var list = (List<object>)dict[ITEMS];
            list.ForEach(p =>
            {
                var item = PoolItem.From((Dictionary<string, object>)p);
                pool.Items.Add(item);
            });

            return pool;
        }


        public static PoolItemData From(PoolItemData source)
        {
            var copy = new PoolItemData();
            // A new list holding the source's elements, so list membership changes do not cross
            // between copy and source.
            copy.Items = new List<PoolItem>(source.Items.ToArray());
            return copy;
        }

    }

}
