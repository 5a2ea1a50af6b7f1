/*
 * Objects by name: the character actions a cut scene moves into its scene (ReferenceObjects,
 * VNRoot) and the pooled objects an ObjectContainer keeps.
 */
using System;
using UnityEngine;

[Serializable]
public class GameObjectsMap : SerializableDictionary<string, GameObject>
{
}
