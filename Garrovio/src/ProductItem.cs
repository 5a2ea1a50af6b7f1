/*
 * A real-money product as the server lists it: its store-independent id (the item's name) and its
 * id on each app store.
 */
using System;

[Serializable]
public class ProductItem
{
    public string Product;
    public string ProductIdAndroid;
    public string ProductIdIOS;
}
