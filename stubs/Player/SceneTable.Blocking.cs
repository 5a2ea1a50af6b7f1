// The Player's scene table, part: blocking (its controls scene, its pieces of the level's environment, the HUD's
// action indicator).
using Garrovio;
using Garrovio.Controls;
using Garrovio.Environment;
using UnityEngine;

namespace Player
{
    public static partial class SceneTable
    {
        static partial void RegisterBlocking()
        {
            Host.Scenes["BlockingControls"] = () => Controls<BlockingControls, BlockingLogic>("BlockingControls");
        }

        /// <summary>The player's blocking hand, where a blocked ball flies, and the ball's blocked burst.</summary>
        static partial void BlockingEnvironment(EnvironmentManager environment, Transform root)
        {
            Garrovio.Environment.Player player = root.GetComponentInChildren<Garrovio.Environment.Player>();
            Transform hand = Obj("BlockHand", player.transform).transform;
            hand.localPosition = new Vector3(0f, 2.6f, 0f);
            Set(player, "blockHandPosition", hand);
            Garrovio.Environment.Ball ball = root.GetComponentInChildren<Garrovio.Environment.Ball>();
            Set(ball, "blocked", Add<ParticleSystem>("Blocked", ball.transform));
        }

        /// <summary>The HUD's action indicator: the arrow the enemy's move points (white, or red on a fake), and its animator.</summary>
        private static ActionIndicatorManager ActionIndicator(Transform parent)
        {
            ActionIndicatorManager indicator = Add<ActionIndicatorManager>("ActionIndicator", parent);
            Set(indicator, "indicatorAnim", indicator.gameObject.AddComponent<Animator>());
            GameObject arrow = Obj("Arrow", indicator.transform);
            arrow.SetActive(false);
            Set(indicator, "actionArrowIndicator", arrow);
            Set(indicator, "actionSprite", new[] { new Sprite { name = "arrowWhite" }, new Sprite { name = "arrowRed" } });
            Set(indicator, "actionImage", new[] { Picture("Action", arrow.transform, "arrowWhite") });
            Set(indicator, "actionOutline", new[] { Picture("Outline", arrow.transform, "outline") });
            return indicator;
        }
    }
}
