/*
 * The play panel's background picture for each enemy (MainMenuPanel).
 */
using System;
using UnityEngine;

namespace Garrovio.UI
{
    [Serializable]
    public class PlayBGSprites : SerializableDictionary<EnemyType, Sprite>
    {
    }
}
