/*
 * The player's progress on each level, by level name (PlayerData).
 */
using System;
using Garneto;

namespace Garrovio.Data
{
    [Serializable]
    public class PlayerProgressDictionary : SerializableDictionary<string, LevelProgressionData>
    {
    }
}
