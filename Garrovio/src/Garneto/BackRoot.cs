/*
 * Root of the Back scene: the back-button overlay laid over the shop. It only names its scene.
 */
namespace Garneto
{
    public class BackRoot : S88Scene
    {
        protected override void Awake()
        {
            sceneType = EScene.Back;
            base.Awake();
        }
    }
}
