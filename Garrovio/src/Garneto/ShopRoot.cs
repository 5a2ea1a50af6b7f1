/*
 * Root of the Shop scene. It registers itself with Factory while it lives, because the top bar's
 * Back button calls ShopBack while a shop window is open: that closes the window, back to the
 * catalogue, and the next Back leaves the shop.
 */
using Common.Utils;

namespace Garneto
{
    public class ShopRoot : S88Scene
    {
        protected override void Awake()
        {
            sceneType = EScene.Shop;
            base.Awake();
            Factory.Register<ShopRoot>(this);
        }

        protected override void OnDestroy()
        {
            Factory.Clean<ShopRoot>();
            base.OnDestroy();
        }

        public void ShopBack()
        {
            if (Factory.Has<ShopWindowManager>())
            {
                Factory.Get<ShopWindowManager>().Back();
            }

            Factory.Get<TopBarRoot>().SetShopBack(false);
        }
    }
}
