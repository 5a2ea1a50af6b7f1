/*
 * The shop tabs a screen can open the shop on (SessionData.SetShop).
 */
namespace Garneto
{
    public enum ShopType
    {
        Balls,
        Coins,
        Pearls,
    }
}
