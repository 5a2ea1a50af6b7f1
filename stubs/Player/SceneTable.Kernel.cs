// The Player's scene table, part: the level's scenes (the kernel and its HUD, the environment, the controls,
// the transitions).
using System;
using System.Collections.Generic;
using System.Linq;
using Garneto;
using Garrovio;
using Garrovio.Controls;
using Garrovio.Environment;
using Garrovio.Gameplay;
using Garrovio.Kernel;
using Garrovio.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class SceneTable
    {
        /// <summary>
        /// Fills Host.Scenes with builders for the level's scenes, keyed by scene name, then lets
        /// each phase's partial file add its own; a partial method with no body in any file
        /// compiles away, so its phase adds nothing. Each builder runs when its scene loads: it
        /// creates GameObjects, adds the game's components and wires their fields with Set, where a
        /// real scene would have them set in the editor. EnvironmentManagerScene must add the
        /// player, the enemy, BoyPana and the ball before it calls the phase environment builders.
        /// Those builders look these pieces up with GetComponentInChildren or through
        /// environment.BoyPana.
        /// </summary>
        private static void RegisterKernel()
        {
            Host.Scenes["GameKernel"] = GameKernelScene;
            Host.Scenes["TrailDrawer"] = TrailDrawerScene;
            Host.Scenes["EnvironmentManager"] = EnvironmentManagerScene;
            Host.Scenes["ShootingControls"] = () => Controls<ShootingControls, ShootingLogic>("ShootingControls").gameObject.AddComponent<ShootingGestureLogic>();
            Host.Scenes["EnvironmentTraining"] = () => EnvironmentScene("EnvironmentTraining");
            Host.Scenes["EnvironmentCourt"] = () => EnvironmentScene("EnvironmentCourt");
            Host.Scenes["TransitionManager"] = TransitionManagerScene;
            Host.Scenes["Result"] = ResultScene;
            Host.Scenes["QuitWindow"] = QuitWindowScene;
            Host.Scenes["SecondWind"] = SecondWindScene;
            RegisterDribbling();
            RegisterBlocking();
            RegisterDunking();
        }

        // Each phase's part of the table (its controls scene, its pieces of the environment) lives in its own file.
        static partial void RegisterDribbling();
        static partial void RegisterBlocking();
        static partial void RegisterDunking();
        static partial void DribblingEnvironment(EnvironmentManager environment, Transform root);
        static partial void BlockingEnvironment(EnvironmentManager environment, Transform root);
        static partial void DunkingEnvironment(EnvironmentManager environment, Transform root);

        private static TLogic Controls<TControls, TLogic>(string name) where TControls : Component where TLogic : Component
        {
            GameObject root = Obj(name);
            root.AddComponent<TControls>();
            return root.AddComponent<TLogic>();
        }

        /// <summary>The level's kernel: its root, the game state machine, the HUD with its panels, and pause.</summary>
        private static void GameKernelScene()
        {
            Root("GameKernel", out GameObject root);
            GameKernelRoot kernel = root.AddComponent<GameKernelRoot>();
            GameStateManager states = root.AddComponent<GameStateManager>();
            states.enabled = false;
            Set(kernel, "gameStateManager", states);
            Set(kernel, "pauseButton", SceneButton("Pause", root.transform, EButtonType.Pause));

            UIManager ui = Add<UIManager>("HUD", root.transform);
            Set(ui, "canvasRoot", Obj("Overlay", ui.transform));
            Set(ui, "actionTimerSlider", Add<Slider>("ActionTimer", ui.transform));
            ActionTries tries = Add<ActionTries>("Balls", ui.transform);
            GameObject ballIcon = Obj("Ball");
            Garrovio.UI.Ball icon = ballIcon.AddComponent<Garrovio.UI.Ball>();
            Set(icon, "background", Picture("Slot", ballIcon.transform, "ballSlot"));
            Set(icon, "ball", Picture("Icon", ballIcon.transform, "ball"));
            Set(tries, "ballTemplate", Host.Asset(ballIcon));
            Set(ui, "actionTries", tries);
            Set(ui, "performance", Meter(ui.transform));
            Set(ui, "actionIndicator", ActionIndicator(ui.transform));
            Set(ui, "uiPanels", new List<UIPanel>
            {
                Panel<UIPanelShooting>(ui.transform, "Shooting", GamePhase.SHOOTING, ShootingMeter),
                Panel<UIPanelDribbling>(ui.transform, "Dribbling", GamePhase.DRIBBLING, null),
                Panel<UIPanelBlocking>(ui.transform, "Blocking", GamePhase.BLOCKING, null),
                Panel<UIPanelDunking>(ui.transform, "Dunking", GamePhase.DUNKING, null),
            });
            GameObject blocker = Obj("Blocker", ui.transform);
            blocker.SetActive(false);
            Set(ui, "blocker", blocker);
            PauseOverlay pause = Add<PauseOverlay>("PauseOverlay", ui.transform);
            pause.gameObject.SetActive(false);
            Set(ui, "pauseOverlay", pause);
            ReplenishEnergyOverlay refill = Add<ReplenishEnergyOverlay>("ReplenishEnergy", ui.transform);
            refill.gameObject.SetActive(false);
            Set(ui, "replenishEnergy", refill);
        }

        /// <summary>The pause popup: Resume, and Quit with its confirmation, on the HUD's pause overlay.</summary>
        private static void QuitWindowScene()
        {
            GameObject root = Obj("QuitWindow");
            Label("Message", root.transform, "Paused");
            Press("Resume", root.transform, () =>
            {
                Common.Utils.Factory.Get<PauseOverlay>().OnClickedResume();
                S88Scene.GetScene<PopUpCollectionRoot>(EScene.PopUpCollection).Hide();
            });
            GameObject confirm = Obj("Confirm", root.transform);
            Label("Message", confirm.transform, "Quit the level?");
            Press("Yes", confirm.transform, () =>
            {
                S88Scene.GetScene<PopUpCollectionRoot>(EScene.PopUpCollection).Hide();
                Common.Utils.Factory.Get<PauseOverlay>().OnConfirmQuit();
            });
            Press("No", confirm.transform, () => confirm.SetActive(false));
            confirm.SetActive(false);
            Press("Quit", root.transform, () =>
            {
                Common.Utils.Factory.Get<PauseOverlay>().OnClickedQuit();
                confirm.SetActive(true);
            });
        }

        /// <summary>Out of balls: the price in pearls, the meter, and Keep Playing, Watch Video or End Now.</summary>
        private static void SecondWindScene()
        {
            GameObject root = Obj("SecondWind");
            SecondWindOverlay overlay = root.AddComponent<SecondWindOverlay>();
            Set(overlay, "textPearlDamage", Label("Price", root.transform));
            Set(overlay, "performance", Meter(root.transform));
            Press("KeepPlaying", root.transform, overlay.OnClickedKeepPlaying);
            Set(overlay, "PlayAdsButton", Press("WatchVideo", root.transform, overlay.OnClickedKeepPlayingAndWatchVideo).gameObject);
            Press("EndNow", root.transform, overlay.OnClickedEndNow);
        }

        /// <summary>The performance meter: three segments, their stars and dividers.</summary>
        private static Performance Meter(Transform parent)
        {
            Performance performance = Add<Performance>("Performance", parent);
            Set(performance, "meters", Enumerable.Range(1, 3).Select(i => Picture("Meter" + i, performance.transform, "meter")).ToList());
            Set(performance, "segments", new List<float> { 0f, 0f, 0f });
            Set(performance, "stars", Enumerable.Range(1, 3).Select(i => (RectTransform)Picture("Star" + i, performance.transform, "star").transform).ToList());
            Set(performance, "dividers", Enumerable.Range(1, 2).Select(i => (RectTransform)Obj("Divider" + i, performance.transform).transform).ToList());
            Set(performance, "starSprites", Sprites("star", 2).ToList());
            return performance;
        }

        private static UIPanel Panel<T>(Transform parent, string name, GamePhase phase, Action<T> fill) where T : UIPanel
        {
            T panel = Add<T>(name, parent);
            panel.Name = name;
            panel.Type = PanelType.Hud;
            panel.Phase = phase;
            panel.Panel = panel.gameObject;
            fill?.Invoke(panel);
            return panel;
        }

        private static void ShootingMeter(UIPanelShooting panel)
        {
            ShootingSlider slider = Add<ShootingSlider>("Meter", panel.transform);
            Set(slider, "fill", Picture("Fill", slider.transform, "fill"));
            Set(slider, "thresholdFill", Picture("Target", slider.transform, "target"));
            Set(slider, "thresholdMask", Picture("TargetMask", slider.transform, "mask"));
            Set(slider, "fadeOverlay", Picture("Fade", slider.transform, "fade"));
            Set(slider, "thresholds", Enumerable.Range(1, 2).Select(i => (RectTransform)Obj("Threshold" + i, slider.transform).transform).ToList());
            Set(panel, "slider", slider);
        }

        /// <summary>A two-point curve with its exporter, which loads the gesture shapes into it.</summary>
        private static BezierExporter ShapeExporter(Transform parent)
        {
            Bezier shape = Add<Bezier>("Shape", parent);
            foreach (float x in new[] { -1f, 1f })
            {
                BezierPoint point = Add<BezierPoint>("Point", shape.transform);
                point.transform.localPosition = new Vector3(x, 0f, 0f);
                point.curve = shape.GetComponent<BezierCurve>();
            }
            BezierExporter exporter = shape.gameObject.AddComponent<BezierExporter>();
            Set(exporter, "curve", shape.GetComponent<BezierCurve>());
            return exporter;
        }

        /// <summary>The dunk's gesture trail: the shape's curve, drawn by the follower, with its camera.</summary>
        private static void TrailDrawerScene()
        {
            GameObject root = Obj("TrailDrawer");
            TrailDrawer drawer = root.AddComponent<TrailDrawer>();
            Set(drawer, "camera", Add<Camera>("TrailCamera", root.transform));
            BezierExporter exporter = ShapeExporter(root.transform);
            Bezier shape = exporter.GetComponent<Bezier>();
            Set(drawer, "exporter", exporter);
            BezierFollow follow = Add<BezierFollow>("Follow", root.transform);
            Set(follow, "bezier", shape);
            Set(follow, "trail", follow.gameObject.AddComponent<SplineTrailRenderer>());
            Set(drawer, "follow", follow);
            Set(drawer, "textGestureCount", Label("GestureCount", root.transform));
            Set(drawer, "fail", Label("Fail", root.transform, "Fail").gameObject);
            Set(drawer, "success", Label("Success", root.transform, "Success").gameObject);
        }

        /// <summary>The actors, the ball and the cameras of a level.</summary>
        private static void EnvironmentManagerScene()
        {
            GameObject root = Obj("EnvironmentManager");
            EnvironmentManager environment = root.AddComponent<EnvironmentManager>();
            GameObject loading = Obj("Loading", root.transform);
            Set(environment, "loadingScreen", loading);
            Set(environment, "player", Actor<Garrovio.Environment.Player>("Player", root.transform));
            Enemy enemy = Actor<Enemy>("Enemy", root.transform);
            Set(enemy, "enemyPrefabs", Enum.GetValues(typeof(EnemyType)).Cast<EnemyType>().Select(type =>
            {
                EnemyModel model = Obj(type.ToString()).AddComponent<EnemyModel>();
                model.gameObject.AddComponent<Animator>();
                Set(model, "type", type);
                Set(model, "ballPosition", Obj("BallPosition", model.transform));
                Set(model, "mainBodyJoint", Obj("Body", model.transform).transform);
                return Host.Asset(model);
            }).ToArray());
            Set(environment, "enemy", enemy);
            BoyPana boyPana = Add<BoyPana>("BoyPana", root.transform);
            Set(boyPana, "initialArrow", Arrow("Arrow", boyPana.transform));
            Set(boyPana, "fallingArrows", Enumerable.Range(1, 5).Select(i => Arrow("FallingArrow" + i, boyPana.transform)).ToArray());
            Set(environment, "boyPana", boyPana);
            boyPana.gameObject.AddComponent<Animator>();
            Set(environment, "croco", Animated<CrocoMartin>("Croco", root.transform));
            Set(environment, "gardo", Animated<Gardo>("Gardo", root.transform));
            Garrovio.Environment.Ball ball = Add<Garrovio.Environment.Ball>("Ball", root.transform);
            ball.gameObject.AddComponent<Rigidbody>().isKinematic = true;
            ball.gameObject.AddComponent<SphereCollider>().radius = 0.12f;
            ball.gameObject.AddComponent<TrailRenderer>();
            Set(ball, "shotVFXs", Enum.GetValues(typeof(Garrovio.Environment.Ball.ShotVFXType)).Cast<Garrovio.Environment.Ball.ShotVFXType>()
                .Select(type => new Garrovio.Environment.Ball.ShotVFX { Type = type, VFX = Add<ParticleSystem>(type.ToString(), ball.transform) }).ToArray());
            Set(environment, "ball", ball);
            DribblingEnvironment(environment, root.transform);
            BlockingEnvironment(environment, root.transform);
            DunkingEnvironment(environment, root.transform);
            CameraDirector director = Add<CameraDirector>("Cameras", root.transform);
            Set(director, "camera", Add<Camera>("Camera", director.transform));
            Set(director, "shotCameras", new[] { Obj("ShotCamera", director.transform).transform });
            foreach (string phase in new[] { "dribbling", "shooting", "dunking", "blocking" })
            {
                Set(director, phase + "CamAnim", Add<Animator>(phase + "Camera", director.transform));
            }
            Set(environment, "cameraDirector", director);
        }

        private static T Animated<T>(string name, Transform parent) where T : Component
        {
            T actor = Add<T>(name, parent);
            actor.gameObject.AddComponent<Animator>();
            return actor;
        }

        private static Arrow Arrow(string name, Transform parent)
        {
            Arrow arrow = Add<Arrow>(name, parent);
            arrow.gameObject.AddComponent<Rigidbody>();
            arrow.gameObject.AddComponent<TrailRenderer>();
            return arrow;
        }

        private static T Actor<T>(string name, Transform parent) where T : Component
        {
            T actor = Add<T>(name, parent);
            Animator animator = actor.gameObject.AddComponent<Animator>();
            Set(actor, "animator", animator);
            Rigidbody body = actor.gameObject.AddComponent<Rigidbody>();
            body.isKinematic = true;
            return actor;
        }

        /// <summary>A court: its waypoints and the ring with its trigger colliders.</summary>
        private static void EnvironmentScene(string name)
        {
            GameObject root = Obj(name);
            EnvironmentLevel level = root.AddComponent<EnvironmentLevel>();
            WaypointManager waypoints = Add<WaypointManager>("Waypoints", root.transform);
            Node[] nodes = Enumerable.Range(0, 6).Select(i =>
            {
                Node node = Add<Node>("Node" + i, waypoints.transform);
                node.transform.position = new Vector3(0f, 0f, 2f + i);
                Set(node, "type", i == 2 ? Node.Type.SHOOT_POINT : Node.Type.DRIBBLE_POINT);
                return node;
            }).ToArray();
            object group = new OffensiveNodeGroup();
            Set(group, "_points", nodes);
            Set(waypoints, "nodes", nodes);
            Set(waypoints, "dribblingNode", group);
            Set(waypoints, "dunkingNode", nodes[5]);
            Set(waypoints, "dunkingEnemyNode", nodes[4]);
            Set(level, "waypointManager", waypoints);

            Ring ring = Add<Ring>("Ring", root.transform);
            ring.transform.position = new Vector3(0f, 3.05f, 9f);
            Set(ring, "shotTarget", Obj("ShotTarget", ring.transform).transform);
            Set(ring, "missTarget", Obj("MissTarget", ring.transform).transform);
            ((Transform)typeof(Ring).GetField("missTarget", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(ring)).localPosition = new Vector3(1f, 0.5f, 0f);
            Set(ring, "shotEntryTrigger", Trigger("Entry", ring.transform, new Vector3(0f, 0.15f, 0f), new Vector3(0.45f, 0.1f, 0.45f)));
            Set(ring, "shotExitTrigger", Trigger("Exit", ring.transform, new Vector3(0f, -0.25f, 0f), new Vector3(0.45f, 0.1f, 0.45f)));
            Set(ring, "floorTirgger", Trigger("Floor", root.transform, Vector3.zero, new Vector3(40f, 0.2f, 40f)));
            Set(level, "ring", ring);
        }

        private static EnvironmentTrigger Trigger(string name, Transform parent, Vector3 at, Vector3 size)
        {
            EnvironmentTrigger trigger = Add<EnvironmentTrigger>(name, parent);
            trigger.transform.localPosition = at;
            BoxCollider box = trigger.gameObject.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = size;
            return trigger;
        }

        /// <summary>The results: stars, the message, rewards, and Back, Next, Retry and Share.</summary>
        private static void ResultScene()
        {
            Canvas canvas = Root("Result", out GameObject root);
            Result result = root.AddComponent<Result>();
            Set(result, "canvas", canvas);
            Set(result, "fadeCanvas", Add<Canvas>("Fade", root.transform));
            Set(result, "ResultBG", Picture("Background", root.transform, "resultBackground"));
            Set(result, "bgCollection", Sprites("result", 2));
            ResultProgress progress = Add<ResultProgress>("Progress", root.transform);
            ResultStar stars = Add<ResultStar>("Stars", progress.transform);
            Set(stars, "stars", Enumerable.Range(1, 3).Select(i => Picture("Star" + i, stars.transform, "star")).ToArray());
            Image[] shines = Enumerable.Range(1, 3).Select(i => Picture("Shine" + i, stars.transform, "shine")).ToArray();
            foreach (Image shine in shines) { shine.enabled = false; }
            Set(stars, "shine", shines);
            Set(stars, "SpriteStars", Sprites("star", 4));
            Set(progress, "stars", stars);
            // the win and lose windows start hidden; each holds its message, the win one the stats it raises
            GameObject win = Label("Win", root.transform, "You win!").gameObject;
            GameObject lose = Label("Lose", root.transform, "You lose").gameObject;
            win.SetActive(false);
            lose.SetActive(false);
            Set(progress, "winContent", win);
            Set(progress, "loseContent", lose);
            Set(progress, "textResult", new[] { Label("WinText", win.transform), Label("LoseText", lose.transform) });
            Set(progress, "stats", new[] { "Dribbling", "Shooting", "Blocking", "Dunking" }.Select(name =>
            {
                Stats stat = Add<Stats>(name, win.transform);
                Set(stat, "textName", Label("Name", stat.transform));
                Set(stat, "textValue", Label("Value", stat.transform));
                Set(stat, "statsName", new UniRx.StringReactiveProperty(name));
                return stat;
            }).ToList());
            Set(result, "resultProgress", progress);
            GameObject coins = Obj("CoinRewards", root.transform);
            Set(result, "CoinRewards", coins);
            Set(result, "CoinRewardValue", Label("Value", coins.transform));
            GameObject pearls = Obj("PearlRewards", root.transform);
            Set(result, "PearlRewards", pearls);
            Set(result, "PearlRewardValue", Label("Value", pearls.transform));
            Set(result, "WinWindow", win);
            Set(result, "LoseWindow", lose);
            SceneButton("Back", root.transform, EButtonType.Back);
            SceneButton("Next", root.transform, EButtonType.Next);
            SceneButton("Retry", root.transform, EButtonType.Refresh);
            Set(result, "shareButton", SceneButton("Share", root.transform, EButtonType.Share));
        }

        /// <summary>The full-screen transitions between phases.</summary>
        private static void TransitionManagerScene()
        {
            GameObject root = Obj("TransitionManager");
            TransitionWindow window = root.AddComponent<TransitionWindow>();
            GameObject canvas = Obj("Canvas", root.transform);
            Set(window, "canvas", canvas);
            Set(window, "fadeBG", Picture("Fade", canvas.transform, "fade"));
            Set(window, "speedLines", Add<Animator>("SpeedLines", canvas.transform));
            List<TransitionAnimation> animations = new List<TransitionAnimation>
            {
                Transition<TransitionShoot>(canvas.transform), Transition<TransitionSteal>(canvas.transform),
                Transition<TransitionDunk>(canvas.transform), Transition<TransitionBlock>(canvas.transform),
                Transition<TransitionHappyMasters>(canvas.transform), Transition<TransitionHappyWax>(canvas.transform),
                Transition<TransitionSadMasters>(canvas.transform), Transition<TransitionSadWax>(canvas.transform),
                Transition<TransitionFade>(canvas.transform),
            };
            foreach (TransitionAnimationType type in new[] { TransitionAnimationType.GAZE_PLAYER,
                TransitionAnimationType.ROTATE_HORIZONATL_PLAYER, TransitionAnimationType.ROTATE_HORIZONTAL_RING,
                TransitionAnimationType.ROTATE_VERTICAL_PLAYER, TransitionAnimationType.ROTATE_VERTICAL_RING })
            {
                TransitionGaze gaze = Transition<TransitionGaze>(canvas.transform);
                gaze.name = type.ToString();
                Set(gaze, "gazeType", type);
                animations.Add(gaze);
            }
            Set(window, "animations", animations.ToArray());
            Set(window, "backgrounds", new[] { Add<TransitionBG>("Background", canvas.transform) });
            canvas.SetActive(false);
        }

        private static T Transition<T>(Transform parent) where T : TransitionAnimation
        {
            T animation = Add<T>(typeof(T).Name.Replace("Transition", ""), parent);
            Set(animation, "mainAnimation", Add<Animator>("Animation", animation.transform));
            return animation;
        }
    }
}
