/*
 * Root of the Currency scene: the currency overlay laid over the home and shop screens. It only names its scene.
 */
namespace Garneto
{
    public class CurrencyRoot : S88Scene
    {
        protected override void Awake()
        {
            sceneType = EScene.Currency;
            base.Awake();
        }
    }
}
