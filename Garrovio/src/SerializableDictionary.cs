/*
 * Base of the game's inspector-filled maps (pop-ups, portraits, audio lists...). It is a plain
 * Dictionary marked [Serializable]; each named map below it is a closed subclass, because a
 * serialized field needs a non-generic type. The scene fills the entries, the game only reads them
 * and adds or removes keys.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
{
}
