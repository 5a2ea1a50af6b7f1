/*
 * CharacterData holds five integer ratings and converts them to and from MiniJSON dictionaries
 * under fixed keys. The MovementSpeed key maps to the lower-case movementSpeed field.
 */
using System;

namespace Garrovio
{
    [Serializable]
    public struct CharacterData
    {
        public const string DRIBBLING = "Dribbling";
        public const string SHOOTING = "Shooting";
        public const string DUNKING = "Dunking";
        public const string DEFENSE = "Defense";
        public const string MOVEMENT_SPEED = "MovementSpeed";

        public int Dribbling;
        public int Shooting;
        public int Dunking;
        public int Defense;
        public int movementSpeed;

        /// <summary>
        /// JSON that is not an object gives a null dictionary, which fails on its first
        /// ContainsKey.
        /// </summary>
        public static CharacterData From(string jsonString)
        {
            var dictionary = MiniJSON.Json.Deserialize(jsonString) as System.Collections.Generic.Dictionary<string, object>;

            return From(dictionary);
        }

        public static CharacterData From(System.Collections.Generic.Dictionary<string, object> dictionary)
        {
            Assertion.Assert(dictionary.ContainsKey(DRIBBLING));
            Assertion.Assert(dictionary.ContainsKey(SHOOTING));
            Assertion.Assert(dictionary.ContainsKey(DUNKING));
            Assertion.Assert(dictionary.ContainsKey(DEFENSE));
            Assertion.Assert(dictionary.ContainsKey(MOVEMENT_SPEED));

            // Whole numbers come from MiniJSON as long, so 7 becomes "7" and then 7. A fractional
            // value throws FormatException, and one beyond the int range throws OverflowException.
            return new CharacterData
            {
                Dribbling = int.Parse(dictionary[DRIBBLING].ToString()),
                Shooting = int.Parse(dictionary[SHOOTING].ToString()),
                Dunking = int.Parse(dictionary[DUNKING].ToString()),
                Defense = int.Parse(dictionary[DEFENSE].ToString()),
                movementSpeed = int.Parse(dictionary[MOVEMENT_SPEED].ToString())
            };
        }

        /// <summary>
        /// Uses the same keys From reads, so From(x.ToString()) gives back the same five values.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, object> ToDictionary()
        {
            var dictionary = new System.Collections.Generic.Dictionary<string, object>();
            dictionary.Add(DRIBBLING, Dribbling);
            dictionary.Add(SHOOTING, Shooting);
            dictionary.Add(DUNKING, Dunking);
            dictionary.Add(DEFENSE, Defense);
            dictionary.Add(MOVEMENT_SPEED, movementSpeed);

            return dictionary;
        }
        
        public override string ToString()
        {
            return MiniJSON.Json.Serialize(ToDictionary());
        }
    }
}
