// The Player's scene table, part: the shop scenes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Garneto;
using Garrovio;
using Garrovio.Data;
using UnityEngine;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

namespace Player
{
    public static partial class SceneTable
    {
        private static void RegisterShop()
        {
            Host.Scenes["Shop"] = ShopScene;
        }

        private static void ShopScene()
        {
            Root("Shop", out GameObject root);
            root.AddComponent<ShopRoot>();
            ShopWindowManager windows = root.AddComponent<ShopWindowManager>();
            foreach (string window in new[] { "windowTransaction", "windowPurchase", "windowSuccess" })
            {
                GameObject go = Obj(window, root.transform);
                Label("Text", go.transform);
                go.SetActive(false);
                Set(windows, window, go);
            }
            Press("Confirm", ((GameObject)typeof(ShopWindowManager).GetField("windowPurchase", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(windows)).transform, windows.ConfirmPurchase);
            Press("Close", root.transform, windows.Back);
            Set(windows, "currency", new[] { Picture("Coin", root.transform, "coin").gameObject, Picture("Pearl", root.transform, "pearl").gameObject });
            BallShopPreview preview = root.AddComponent<BallShopPreview>();
            Set(preview, "ballJoint", Obj("BallJoint", root.transform).transform);
            ShopDataRetriever retriever = root.AddComponent<ShopDataRetriever>();
            Set(retriever, "parentTab", Obj("Balls", root.transform).transform);
            Set(retriever, "cashParent", Obj("Packs", root.transform).transform);
            Set(retriever, "template", Host.Asset(ShopItemTemplate()).gameObject);
            GameObject pack = Obj("Pack");
            pack.AddComponent<Garneto.ShopItem>();
            Set(retriever, "cashTemplate", Host.Asset(pack));
        }

        /// <summary>A ball's row in the shop: name, price, currency icons, Preview and Buy.</summary>
        private static BBShopItem ShopItemTemplate()
        {
            GameObject item = Obj("Item");
            BBShopItem row = item.AddComponent<BBShopItem>();
            Set(row, "itemIcon", Picture("Icon", item.transform, "ball"));
            Set(row, "itemName", Label("Name", item.transform));
            Set(row, "itemPrice", Label("Price", item.transform));
            Set(row, "itemStatus", Label("Status", item.transform));
            Set(row, "itemCurrency", new[] { Picture("Coin", item.transform, "coin").gameObject, Picture("Pearl", item.transform, "pearl").gameObject });
            Set(row, "itemDisplay", new[] { Obj("PriceTag", item.transform), Obj("Owned", item.transform) });
            Set(row, "iconList", new List<itemIcon> { new itemIcon { itemName = "Bolang 143", Icon = new Sprite { name = "bolang143" } } });
            Set(row, "buttonSprite", new[] { new Sprite { name = "buy" }, new Sprite { name = "cannotBuy" } });
            GameObject highlight = Obj("Highlight", item.transform);
            Set(row, "highLight", highlight);
            Press("Preview", item.transform, row.PreviewItem);
            Button buy = Press("Buy", item.transform, row.Purchase);
            Set(row, "button", buy.gameObject.AddComponent<Image>());
            return row;
        }

    }
}
