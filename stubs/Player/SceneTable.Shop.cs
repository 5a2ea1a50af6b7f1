// The Player's scene table, part: the shop scenes (the ball shop and the real-money IAP popup), and the balls of
// the shop data.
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
        /// <summary>The ball each ball id of the shop data stands for: the BallData entries of BallDataManager.</summary>
        private static readonly Dictionary<string, BallType> ShopBallTypes = new Dictionary<string, BallType>
        {
            { "1", BallType.DEFAULT }, { "2", BallType.STREET }, { "3", BallType.GOLD }, { "4", BallType.PEARL },
        };

        private static void RegisterShop()
        {
            Host.Scenes["Shop"] = ShopScene;
            Host.Scenes["PopupIAP"] = PopupIAPScene;
        }

        /// <summary>The rows of a shop data file of Resources, as BarangayDataHandler reads them.</summary>
        private static IEnumerable<Dictionary<string, object>> ShopRows(string resource)
        {
            Dictionary<string, object> data = (Dictionary<string, object>)MiniJSON.Json.Deserialize(Resources.Load<TextAsset>(resource).text);
            return ((List<object>)data["data"]).Cast<Dictionary<string, object>>();
        }

        private static IEnumerable<Dictionary<string, object>> ShopBallRows()
        {
            return ShopRows("Shop/ShopDataDefault").Where(row => (string)row["equipment_type"] == "Ball");
        }

        private static string BallSprite(string name) { return name.Replace(" ", "").ToLowerInvariant(); }

        /// <summary>The ball shop: the balls, the preview, and the windows (purchase, success or refusal) over them.</summary>
        private static void ShopScene()
        {
            Root("Shop", out GameObject root);
            ShopRoot shop = root.AddComponent<ShopRoot>();
            ShopWindowManager windows = root.AddComponent<ShopWindowManager>();
            BallShopPreview preview = root.AddComponent<BallShopPreview>();
            Set(preview, "ballJoint", Obj("BallJoint", root.transform).transform);
            ShopDataRetriever retriever = root.AddComponent<ShopDataRetriever>();
            Set(retriever, "parentTab", Obj("Balls", root.transform).transform);
            Set(retriever, "cashParent", Obj("Packs", root.transform).transform);
            Set(retriever, "template", Host.Asset(ShopItemTemplate()).gameObject);
            Set(retriever, "cashTemplate", Host.Asset(PackTemplate()).gameObject);

            // one panel: its message (the ball's name while buying), the purchase part and the success part
            GameObject window = Obj("windowTransaction", root.transform);
            Set(windows, "windowTransaction", window);
            Set(windows, "itemName", Label("Message", window.transform));
            GameObject purchase = Obj("windowPurchase", window.transform);
            Set(windows, "windowPurchase", purchase);
            Set(windows, "iconDisplay", Picture("Icon", purchase.transform, "ball"));
            Set(windows, "labelPrice", Label("Price", purchase.transform));
            Set(windows, "currency", new[] { Picture("Coin", purchase.transform, "coin").gameObject, Picture("Pearl", purchase.transform, "pearl").gameObject });
            Press("Confirm", purchase.transform, windows.ConfirmPurchase);
            GameObject success = Obj("windowSuccess", window.transform);
            Set(windows, "windowSuccess", success);
            Press("Close", window.transform, shop.ShopBack);
            Set(windows, "itemIcons", ShopBallRows().Select(r => new ShopWindowManager.BallItemIcon { Type = ShopBallTypes[r["item_id"].ToString()], Icon = new Sprite { name = BallSprite((string)r["item_name"]) } }).ToArray());
            purchase.SetActive(false);
            success.SetActive(false);
            window.SetActive(false);
        }

        /// <summary>A ball's row in the shop: name, price with its currency icon or the owned status, Preview and Buy.</summary>
        private static BBShopItem ShopItemTemplate()
        {
            GameObject item = Obj("Item");
            BBShopItem row = item.AddComponent<BBShopItem>();
            Set(row, "itemIcon", Picture("Icon", item.transform, "ball"));
            Set(row, "itemName", Label("Name", item.transform));
            Transform priceTag = Obj("PriceTag", item.transform).transform;
            Set(row, "itemPrice", Label("Price", priceTag));
            GameObject[] currency = { Picture("Coin", priceTag, "coin").gameObject, Picture("Pearl", priceTag, "pearl").gameObject };
            foreach (GameObject icon in currency) { icon.SetActive(false); }
            Set(row, "itemCurrency", currency);
            Transform owned = Obj("Owned", item.transform).transform;
            Set(row, "itemStatus", Label("Status", owned));
            Set(row, "itemDisplay", new[] { priceTag.gameObject, owned.gameObject });
            Set(row, "iconList", ShopBallRows().Select(r => new itemIcon { itemName = (string)r["item_name"], Icon = new Sprite { name = BallSprite((string)r["item_name"]) } }).ToList());
            Set(row, "buttonSprite", new[] { new Sprite { name = "buy" }, new Sprite { name = "cannotBuy" } });
            Set(row, "highLight", Picture("Highlight", item.transform, "highlight").gameObject);
            Press("Preview", item.transform, row.PreviewItem);
            Button buy = Press("Buy", item.transform, row.Purchase);
            Set(row, "button", buy.gameObject.AddComponent<Image>());
            return row;
        }

        /// <summary>A coin or pearl pack: name, how much it gives, its price, and Purchase.</summary>
        private static Garneto.ShopItem PackTemplate()
        {
            GameObject pack = Obj("Pack");
            Garneto.ShopItem item = pack.AddComponent<Garneto.ShopItem>();
            Set(item, "itemName", Label("Name", pack.transform));
            Set(item, "itemValue", Label("Value", pack.transform));
            Set(item, "itemPrice", Label("Price", pack.transform));
            Press("Purchase", pack.transform, item.OnClicked);
            return item;
        }

        /// <summary>
        /// The real-money popup: the purse, and the packs of the hard-currency data, listed by their store product id
        /// (the item's name, as BarangayDataHandler names the products); Close unloads it.
        /// </summary>
        private static void PopupIAPScene()
        {
            Canvas canvas = Root("PopupIAP", out GameObject root);
            PopupIAPScript popup = root.AddComponent<PopupIAPScript>();
            Set(popup, "canvas", canvas);
            Set(popup, "textCoins", Label("CoinsText", root.transform));
            Set(popup, "textPearls", Label("PearlsText", root.transform));
            GameObject noInternet = Label("NoInternet", root.transform, "No internet connection").gameObject;
            noInternet.SetActive(false);
            Set(popup, "NoInternet", noInternet);
            Set(popup, "parent", Obj("Packs", root.transform).transform);
            Set(popup, "template", Host.Asset(PackTemplate()).gameObject);
            Set(popup, "items", ShopRows("Shop/HardShopDataDefault").Select(r => new ShopItemData { ItemId = (string)r["item_name"] }).ToList());
            SceneButton("Close", root.transform, EButtonType.UnloadIAP);
        }

    }
}
