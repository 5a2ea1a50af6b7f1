// The Player's scene table, part: the tutorials in play. Each is one more root of the controls scene of the
// levels it teaches (dribbling level001, shooting level002, blocking level003, dunking level004, 1v1 level005);
// on another level, or once its PlayerPrefs key says done, its own Start destroys it (the 1v1 one waits idle
// for signals only level005 sends).
using System;
using System.Linq;
using System.Collections.Generic;
using Garrovio;
using Garrovio.Environment;
using Garrovio.Kernel;
using Garrovio.UI;
using Garrovio.Tutorial;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class SceneTable
    {
        static partial void RegisterTutorials()
        {
            Tutor("DribblingControls", DribblingTutorialRoot, OneVOneTutorialRoot);
            Tutor("ShootingControls", ShootingTutorialRoot);
            Tutor("BlockingControls", BlockingTutorialRoot);
            Tutor("DunkingControls", DunkingTutorialRoot);
        }

        /// <summary>Adds the tutorials to a scene's builder, as more roots of that scene (when the scene is in the table).</summary>
        private static void Tutor(string scene, params Action[] tutorials)
        {
            if (!Host.Scenes.TryGetValue(scene, out Action controls)) { return; }
            Host.Scenes[scene] = () => { controls(); foreach (Action tutorial in tutorials) { tutorial(); } };
        }

        /// <summary>The HUD's dribbling panel button NAME (Left, Right, Shoot), in the kernel's scene loaded before.</summary>
        private static Transform HudButton(string name)
        {
            UIManager ui = Common.Utils.Factory.Get<UIManager>();
            UIPanelDribbling panel = ui.GetComponentInChildren<UIPanelDribbling>(true);
            return panel.GetComponentsInChildren<Transform>(true).First(t => t.name == name);
        }

        /// <summary>Level001: the red circles' message with two arrows onto the Left and Right buttons, then "get the stars".</summary>
        private static void DribblingTutorialRoot()
        {
            Canvas canvas = Root("DribblingTutorial", out GameObject root);
            DribblingTutorial tutorial = root.AddComponent<DribblingTutorial>();
            Set(tutorial, "tutorialCanvas", canvas);
            Set(tutorial, "dribblingArrows", new List<RectTransform> { (RectTransform)HudButton("Left"), (RectTransform)HudButton("Right") });
            Set(tutorial, "arrows", Enumerable.Range(1, 2).Select(i => Hidden(Picture("Arrow" + i, root.transform, "arrow")).rectTransform).ToList());
            Set(tutorial, "textMessage", Hidden(Label("Message", root.transform)));
        }

        /// <summary>Level002: an arrow up the screen until the first swipe up.</summary>
        private static void ShootingTutorialRoot()
        {
            Root("ShootingTutorial", out GameObject root);
            ShootingTutorial tutorial = root.AddComponent<ShootingTutorial>();
            Set(tutorial, "arrow", Hidden(Picture("SwipeArrow", root.transform, "swipeArrow")).rectTransform);
        }

        /// <summary>Level003: the hand that shows each swipe, and its message.</summary>
        private static void BlockingTutorialRoot()
        {
            Root("BlockingTutorial", out GameObject root);
            BlockingTutorial tutorial = root.AddComponent<BlockingTutorial>();
            Image hand = Hidden(Picture("Hand", root.transform, "hand"));
            Set(tutorial, "hand", hand.rectTransform);
            Set(tutorial, "animator", hand.gameObject.AddComponent<Animator>());
            Set(tutorial, "textMessage", Hidden(Label("Message", root.transform)));
        }

        /// <summary>Level004: the hand that traces the dunk's shape along its curve.</summary>
        private static void DunkingTutorialRoot()
        {
            Root("DunkingTutorial", out GameObject root);
            DunkingTutorial tutorial = root.AddComponent<DunkingTutorial>();
            Image hand = Hidden(Picture("Hand", root.transform, "hand"));
            Set(tutorial, "hand", hand.rectTransform);
            BezierExporter exporter = ShapeExporter(root.transform);
            Bezier shape = exporter.GetComponent<Bezier>();
            Set(tutorial, "bezier", exporter);
            BezierFollowNonTrail follow = hand.gameObject.AddComponent<BezierFollowNonTrail>();
            Set(follow, "bezier", shape);
            Set(tutorial, "follow", follow);
        }

        /// <summary>Level005: an arrow onto the HUD's Shoot button at the first shoot node, then "get closer to dunk".</summary>
        private static void OneVOneTutorialRoot()
        {
            Root("OneVOneTutorial", out GameObject root);
            OneVOneTutorial tutorial = root.AddComponent<OneVOneTutorial>();
            Set(tutorial, "arrowParent", HudButton("Shoot"));
            Set(tutorial, "arrow", Hidden(Picture("ShootArrow", root.transform, "arrow")).rectTransform);
            Set(tutorial, "message", Hidden(Label("Message", root.transform)));
        }

        private static T Hidden<T>(T component) where T : Component
        {
            component.gameObject.SetActive(false);
            return component;
        }
    }
}
