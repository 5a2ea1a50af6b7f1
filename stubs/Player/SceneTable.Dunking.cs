// The Player's scene table, part: dunking (its controls scene with the logic and the gesture feedback, and the
// player's dunking model in the environment).
using Garrovio;
using Garrovio.Controls;
using Garrovio.Environment;
using Garrovio.UI;
using UnityEngine;

namespace Player
{
    public static partial class SceneTable
    {
        static partial void RegisterDunking()
        {
            Host.Scenes["DunkingControls"] = DunkingControlsScene;
        }

        /// <summary>The dunk's controls and logic, and the flash that answers each traced gesture.</summary>
        private static void DunkingControlsScene()
        {
            Controls<DunkingControls, DunkingLogic>("DunkingControls");
            Feedback feedback = Add<Feedback>("Feedback");
            Set(feedback, "image", feedback.gameObject.AddComponent<SpriteRenderer>());
        }

        /// <summary>The player's dunking model: its own animator, the ball's place in its hands and its shadow's joint.</summary>
        static partial void DunkingEnvironment(EnvironmentManager environment, Transform root)
        {
            Garrovio.Environment.Player player = root.GetComponentInChildren<Garrovio.Environment.Player>();
            Animator dunking = Add<Animator>("PlayerDunking", root);
            Set(player, "dunkingAnimator", dunking);
            Set(player, "dunkingBallPosition", Obj("BallPosition", dunking.transform).transform);
            Set(player, "dunkingShadowJoint", Obj("ShadowJoint", dunking.transform).transform);
        }
    }
}
