/*
 * Pairs an item name with its sprite, marked serializable so Unity can store it inside other
 * components.
 */
using UnityEngine;

[System.Serializable]
public class itemIcon  {
    public string itemName;
    public Sprite Icon;
}
