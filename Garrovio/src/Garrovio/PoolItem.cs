/*
 * Holds one pool entry, a name with a PoolItemType and a Difficulty, and converts it to and from a
 * dictionary keyed by the NAME, TYPE and DIFFICULTY constants, parsing JSON text through MiniJSON
 * first.
 */
using System;
using System.Collections.Generic;
using Common.Extensions;
using Common.Utils;
using UnityEngine;

namespace Garrovio
{
    [System.Serializable]
    public class PoolItem
    {
        public const string NAME = "Name";
        public const string TYPE = "Type";
        public const string DIFFICULTY = "Difficulty";

        public string Name;
        public PoolItemType Type;
        public Difficulty Difficulty;

        public PoolItem ()
        {

        }

        /// <summary>
        /// Enums go in as enum values, not strings; From reads each back through ToString and
        /// ToEnum, so both enum objects and their names parse.
        /// </summary>
        public Dictionary<string, object> ToDictionary ()
        {
            var dict = new Dictionary<string, object>();

            dict.Add(NAME, Name);
            dict.Add(TYPE, Type);
            dict.Add(DIFFICULTY, Difficulty);

            return dict;
        }

        public static PoolItem From (string jsonString)
        {
            var dict = (Dictionary<string, object>) MiniJSON.Json.Deserialize(jsonString);
            return From(dict);
        }

        /// <summary>
        /// Each key is asserted before use; a missing key would otherwise throw from the dictionary
        /// indexer.
        /// </summary>
        public static PoolItem From (Dictionary<string, object> dict)
        {
            Assertion.Assert(dict.ContainsKey(NAME));
            Assertion.Assert(dict.ContainsKey(TYPE));
            Assertion.Assert(dict.ContainsKey(DIFFICULTY));

            var item = new PoolItem();

            item.Name = dict[NAME].ToString();
            item.Type = StringEnumExtension.ToEnum<PoolItemType>(dict[TYPE].ToString());
            item.Difficulty = StringEnumExtension.ToEnum<Difficulty>(dict[DIFFICULTY].ToString());

            return item;
        }
    }
}
