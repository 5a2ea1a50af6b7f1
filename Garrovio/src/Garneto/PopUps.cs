/*
 * The pop-up windows PopUpCollectionRoot has opened, by pop-up.
 */
using System;
using UnityEngine;

namespace Garneto
{
    [Serializable]
    public class PopUps : SerializableDictionary<Popup, GameObject>
    {
    }
}
