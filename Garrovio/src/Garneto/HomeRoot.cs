/*
 * Root of the Home scene: the home screen the results screen returns to. It only names its scene.
 */
namespace Garneto
{
    public class HomeRoot : S88Scene
    {
        protected override void Awake()
        {
            sceneType = EScene.Home;
            base.Awake();
        }
    }
}
