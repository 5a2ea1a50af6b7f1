/*
 * The level select's opponent portraits, one per enemy; the selected level's enemy is shown.
 */
using System;
using UnityEngine;
using Garrovio;

namespace Garneto
{
    [Serializable]
    public class EnemyPortraits : SerializableDictionary<EnemyType, GameObject>
    {
    }
}
