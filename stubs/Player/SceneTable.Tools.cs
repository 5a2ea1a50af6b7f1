// The Player's scene table, part: the tool and test scenes that no flow loads, opened with `load SCENE`. The
// level writer's scene stands in for the missing editor scripts (its buttons call the writer and the reader);
// a GUI-only test (FormatterTest) gets scene buttons that call the methods its IMGUI buttons call, since
// GUI.Button is never pressed here; the gesture tools get buttons that make the calls their editor would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Garneto;
using Garrovio;
using Garrovio.Environment;
using PDollarGestureRecognizer;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Button = UnityEngine.UI.Button;

namespace Player
{
    public static partial class SceneTable
    {
        static partial void RegisterTools()
        {
            Host.Scenes["LevelWriter"] = LevelWriterScene;
            Host.Scenes["DataEditor"] = DataEditorScene;
            Host.Scenes["GestureRecorder"] = GestureRecorderScene;
            Host.Scenes["GestureDrawer"] = GestureDrawerScene;
            Host.Scenes["FormatterTest"] = FormatterTestScene;
            Host.Scenes["PreloadTest"] = () => Obj("PreloadTest").AddComponent<PreloadTest>();
            Host.Scenes["Left"] = () => Label("Left", null, "Left scene");
            Host.Scenes["Right"] = () => Label("Right", null, "Right scene");
            Host.Scenes["HitEffects"] = HitEffectsScene;
            Host.Scenes["Transitions"] = TransitionsScene;
            Host.Scenes["ShootingPrototype"] = ShootingPrototypeScene;
            Host.Scenes["Effects"] = EffectsScene;
            Host.Scenes["AudioImport"] = AudioImportScene;
        }

        /// <summary>A button standing in for an IMGUI button: it calls the method that the GUI button calls.</summary>
        private static Button GuiButton(string name, Transform parent, MonoBehaviour target, string method)
        {
            MethodInfo call = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return Press(name, parent, () => call.Invoke(target, null));
        }

        /// <summary>
        /// The level editor's buttons: Save writes every level of the catalogue as XML (LevelManager.SaveLevels, one
        /// level at a time) and every pattern as JSON under the data folder (Levels, DribblingPatterns,
        /// BlockingPatterns, GesturePatterns); Read reads the written levels and patterns back with LevelReader and
        /// tells what it read.
        /// </summary>
        private static void LevelWriterScene()
        {
            GameObject root = Obj("LevelWriter");
            Text result = Label("Result", root.transform);
            string data = Application.persistentDataPath;
            foreach (string folder in new[] { "Levels", "DribblingPatterns", "BlockingPatterns", "GesturePatterns" }) { Directory.CreateDirectory(Path.Combine(data, folder)); }
            Press("Save", root.transform, () =>
            {
                LevelManager manager = Common.Utils.Factory.Get<LevelManager>();
                LevelWriter writer = Common.Utils.Factory.Get<LevelWriter>();
                LevelData current = manager.currentLevel;
                foreach (LevelData level in manager.levels)
                {
                    manager.currentLevel = level;
                    manager.SaveLevels();
                }
                manager.currentLevel = current;
                List<DribblingLevelData> dribbling = Common.Utils.Factory.Get<DribblingLevel>().DribblingPatterns;
                List<BlockingLevelData> blocking = Common.Utils.Factory.Get<BlockingLevel>().Patterns;
                List<DunkingGestureDataSF> dunking = Common.Utils.Factory.Get<DunkingLevel>().Patterns;
                dribbling.ForEach(p => writer.WriteDribblingPattern(p.Name, data + "/DribblingPatterns", p.ToJsonString()));
                blocking.ForEach(p => writer.WriteBlockingPattern(p.Name, data + "/BlockingPatterns", p.ToJsonString()));
                dunking.ForEach(p => writer.WriteDunkingPattern(p.Name, data + "/GesturePatterns", p.ToJsonString()));
                result.text = "Saved " + manager.levels.Count + " levels, " + dribbling.Count + " dribbling, " + blocking.Count + " blocking and " + dunking.Count + " dunking patterns";
            });
            Press("Read", root.transform, () =>
            {
                LevelReader reader = Common.Utils.Factory.Get<LevelReader>();
                List<LevelData> levels = Directory.GetFiles(data + "/Levels", "*.xml").OrderBy(f => f).Select(reader.ReadLevelFromFile).ToList();
                List<DribblingLevelData> dribbling = Directory.GetFiles(data + "/DribblingPatterns", "*.json").OrderBy(f => f).Select(f => reader.ReadDribblingPattern(File.ReadAllText(f))).ToList();
                List<BlockingLevelData> blocking = Directory.GetFiles(data + "/BlockingPatterns", "*.json").OrderBy(f => f).Select(f => reader.ReadBlockingPattern(File.ReadAllText(f))).ToList();
                result.text = "Read " + string.Join(", ", levels.Select(l => l.Name + " " + l.Type)) + "; " + dribbling.Count + " dribbling and " + blocking.Count + " blocking patterns";
            });
        }

        /// <summary>The hidden gestures' shapes, as drawn on the screen (y up): DataEditor's recorder knows them.</summary>
        public static readonly Dictionary<string, float[]> DataEditorGestures = new Dictionary<string, float[]>
        {
            { "and", new float[] { 1150, 400, 1050, 510, 950, 620, 960, 700, 1010, 730, 1060, 700, 1050, 640, 960, 580, 880, 520, 860, 450, 900, 400, 980, 400, 1040, 460, 1100, 520 } },
            { "greaterThan", new float[] { 800, 700, 875, 662, 950, 625, 1025, 587, 1100, 550, 1025, 512, 950, 475, 875, 437, 800, 400 } },
            { "a", new float[] { 1060, 600, 1000, 640, 920, 630, 870, 570, 870, 490, 920, 430, 1000, 420, 1060, 460, 1060, 540, 1060, 640, 1060, 520, 1060, 400 } },
            { "triangle", new float[] { 960, 750, 1060, 575, 1160, 400, 960, 400, 760, 400, 860, 575, 960, 750 } },
        };

        /// <summary>A recorded gesture from a drawn line: points a few pixels apart, y negated as GestureRecorder keeps them.</summary>
        private static Gesture Shape(string name, float[] xy)
        {
            List<Point> points = new List<Point>();
            for (int i = 0; i + 3 < xy.Length; i += 2)
            {
                for (int step = 0; step < 8; step++)
                {
                    points.Add(new Point(xy[i] + (xy[i + 2] - xy[i]) * step / 8f, -(xy[i + 1] + (xy[i + 3] - xy[i + 1]) * step / 8f), 0));
                }
            }
            points.Add(new Point(xy[xy.Length - 2], -xy[xy.Length - 1], 0));
            return new Gesture(points.ToArray(), name);
        }

        /// <summary>
        /// The hidden data editor: Edit opens the panel of levels (a status list each), the message, and a gesture
        /// recorder that is on and knows the hidden shapes ("and", "greaterThan", "a", "triangle").
        /// </summary>
        private static void DataEditorScene()
        {
            Root("DataEditor", out GameObject root);
            DataEditor editor = root.AddComponent<DataEditor>();
            SceneButton("Edit", root.transform, EButtonType.Edit);
            GameObject panel = Obj("EditPanel", root.transform);
            Set(editor, "editPanel", panel);
            Set(editor, "text", Label("Message", root.transform));
            foreach (string level in Common.Utils.Factory.Get<Garrovio.Data.PlayerData>().getLevelProgression.Keys.OrderBy(k => k))
            {
                DataEditorDropDown row = Add<DataEditorDropDown>(level, panel.transform);
                row.LevelName = level;
                row.Text = Label("Name", row.transform);
                row.DropDown = Add<DropDownList>("Status", row.transform);
                row.DropDown.Items = Enum.GetNames(typeof(Status)).Select(n => new DropDownListItem { Caption = n }).ToList();
            }
            GestureRecorder recorder = Add<GestureRecorder>("GestureRecorder", root.transform);
            Set(recorder, "gestureFlag", GestureFlag.ON);
            Set(recorder, "loadBakedGestures", true);
            Set(recorder, "gestureCamera", Add<Camera>("GestureCamera", recorder.transform));
            recorder.recordedGestures.AddRange(DataEditorGestures.Select(g => Shape(g.Key, g.Value)));
        }

        /// <summary>
        /// The gesture recorder in record mode: on, knowing the baked shapes, keeping a stroke and its markers after the
        /// release that recognises it (drawMarkers), and the name to save it under. Record and ReRecord stand in for the
        /// editor's calls: the stroke as drawn, or as its markers lie, to Gestures/Recorded.xml in the data folder.
        /// </summary>
        private static void GestureRecorderScene()
        {
            GestureRecorder recorder = Add<GestureRecorder>("GestureRecorder");
            Set(recorder, "gestureFlag", GestureFlag.ON);
            Set(recorder, "loadBakedGestures", true);
            Set(recorder, "drawMarkers", true);
            Set(recorder, "newGestureName", "Recorded");
            Set(recorder, "gestureCamera", Add<Camera>("GestureCamera", recorder.transform));
            GameObject marker = Obj("Marker", recorder.transform);
            marker.AddComponent<MeshRenderer>();
            marker.SetActive(false);
            Set(recorder, "markerTemplate", marker);
            Press("Record", recorder.transform, recorder.RecordGesture);
            Press("ReRecord", recorder.transform, recorder.ReRecordGesture);
        }

        /// <summary>
        /// The gesture drawer: a wave-shaped curve with its exporter, the ball whose ten clones lie along it, and a
        /// recorder. Draw stands in for the editor's call: it exports the curve to BezierShapes/Wave.json and records the
        /// balls as the gesture Gestures/Wave.xml in the data folder.
        /// </summary>
        private static void GestureDrawerScene()
        {
            GestureDrawer drawer = Add<GestureDrawer>("GestureDrawer");
            BezierCurve curve = Add<BezierCurve>("Wave", drawer.transform);
            foreach (float x in new[] { -1.5f, 0f, 1.5f })
            {
                BezierPoint point = Add<BezierPoint>("Point" + (x < 0f ? "Left" : x > 0f ? "Right" : "Middle"), curve.transform);
                point.transform.localPosition = new Vector3(x, 0f, 0f);
                point.curve = curve;
                point.handle2 = new Vector3(0.5f, x == 0f ? -1f : 1f, 0f);
            }
            Set(curve.gameObject.AddComponent<BezierExporter>(), "curve", curve);
            Set(drawer, "drawer", curve);
            GameObject ball = Obj("Ball", drawer.transform);
            ball.AddComponent<MeshRenderer>();
            Set(drawer, "ball", ball);
            Set(drawer, "gestureName", "Wave");
            GestureRecorder recorder = Add<GestureRecorder>("GestureRecorder", drawer.transform);
            Set(recorder, "loadBakedGestures", true);
            Set(recorder, "gestureCamera", Add<Camera>("GestureCamera", recorder.transform));
            Set(drawer, "recorder", recorder);
            Press("Draw", drawer.transform, drawer.Draw);
        }

        /// <summary>The binary save test: its data, and Save and Load standing in for its two GUI buttons.</summary>
        private static void FormatterTestScene()
        {
            FormatterTest test = Add<FormatterTest>("FormatterTest");
            Set(test, "formattedClass", new TestFormattedClass { Name = "Test", PropertyIntA = 7, PropertyIntB = 11,
                Objects = new List<TestFormattedObject> { new TestFormattedObject { X = 1.5f, Y = -2f, Z = 0.25f } } });
            GuiButton("Save", test.transform, test, "Save");
            GuiButton("Load", test.transform, test, "Load");
        }

        /// <summary>The six hit effects: each a sprite sheet's renderer with its animator, under the effect's root.</summary>
        private static void HitEffectsScene()
        {
            foreach (Type type in new[] { typeof(HitDustCLoudBigAniMod), typeof(HitDustCLoudGroundAniMod), typeof(HitDustCLoudSmallMod),
                typeof(HitShockWaveBigAniMod), typeof(HitShockWaveSmallMod), typeof(HitSparkSmallAniMod) })
            {
                GameObject sheet = Obj("Sheet", Obj(type.Name).transform);
                sheet.AddComponent<MeshRenderer>();
                sheet.AddComponent(type);
            }
        }

        /// <summary>The level's transitions, with a button that queues each kind.</summary>
        private static void TransitionsScene()
        {
            TransitionManagerScene();
            GameObject buttons = Obj("Queue");
            foreach (string type in Enum.GetNames(typeof(TransitionAnimationType)))
            {
                Press(type, buttons.transform, () => Common.Utils.Factory.Get<TransitionWindow>().Queue((TransitionAnimationType)Enum.Parse(typeof(TransitionAnimationType), type)));
            }
        }

        /// <summary>The shooting prototype: the crosshair's two nodes, the ball, and the make and miss colliders.</summary>
        private static void ShootingPrototypeScene()
        {
            GameObject root = Obj("ShootingPrototype");
            ShootingManager manager = root.AddComponent<ShootingManager>();
            global::Ball ball = Add<global::Ball>("Ball", root.transform);
            ball.gameObject.AddComponent<MeshRenderer>();
            Set(manager, "ball", ball);
            Set(manager, "ballRigidbody", ball.gameObject.AddComponent<Rigidbody>());
            ball.gameObject.AddComponent<Animator>();
            ball.gameObject.AddComponent<SphereCollider>();
            CrossControl cross = Add<CrossControl>("Cross", root.transform);
            Set(cross, "horizontalNode", Picture("Horizontal", cross.transform, "crossHorizontal").transform);
            Set(cross, "verticalNode", Picture("Vertical", cross.transform, "crossVertical").transform);
            Set(manager, "crossController", cross);
            foreach (string colliders in new[] { "shotSuccessColliders", "shotMissColliders" })
            {
                GameObject go = Obj(colliders == "shotSuccessColliders" ? "SuccessColliders" : "MissColliders", root.transform);
                go.AddComponent<BoxCollider>().isTrigger = true;
                go.SetActive(false);
                Set(manager, colliders, go);
            }
        }

        /// <summary>
        /// The small behaviours: a bird, a 3D row, a death node, a map with its pages and culled sections (Page1..6
        /// stand in for dragging the map), the gesture accuracy probe, the light toggles and the ball stand.
        /// </summary>
        private static void EffectsScene()
        {
            GameObject root = Obj("Effects");
            Set(Picture("Bird", root.transform, "bird").gameObject.AddComponent<BirdWing>(), "birdAnim", Sprites("bird", 4));

            Layout3D layout = Add<Layout3D>("Row", root.transform);
            Set(layout, "layout", ELayout.Horizontal);
            for (int i = 1; i <= 4; i++)
            {
                GameObject item = Obj("Item" + i, layout.transform);
                item.AddComponent<MeshRenderer>();
                item.SetActive(i != 3);
            }

            DeathNodeTests death = Add<DeathNodeTests>("DeathNode", root.transform);
            Set(death, "fill", Picture("Fill", death.transform, "deathNode"));

            HorizontalScrollSnap snap = MapPages(root.transform);
            LevelMap map = snap.GetComponent<ScrollRect>().content.GetComponent<LevelMap>();
            foreach (int[] groups in new[] { new[] { 0, 1 }, new[] { 2 }, new[] { 3, 4, 5 } })
            {
                LevelMapCulling culling = Add<LevelMapCulling>("Sections" + string.Join("", groups.Select(g => g + 1)), root.transform);
                Set(culling, "cullGroup", groups.Select(g => (CullGroup)(1 << g)).ToArray());
                Set(culling, "snap", snap);
            }
            for (int i = 0; i < 6; i++)
            {
                int page = i;
                Press("Page" + (i + 1), root.transform, () => map.AnchoredPosition = new Vector2(-1920f * page, 0f));
            }

            GestureAccuracy accuracy = Add<GestureAccuracy>("GestureAccuracy", root.transform);
            accuracy.Red = new List<GameObject> { Obj("Red1", accuracy.transform), Obj("Red2", accuracy.transform) };
            accuracy.Blue = new List<GameObject> { Obj("Blue1", accuracy.transform), Obj("Blue2", accuracy.transform) };

            CameraToggle lights = Add<CameraToggle>("Lights", root.transform);
            foreach (string light in new[] { "spotLeft", "spotRight", "directional" }) { Set(lights, light, Add<Light>(light, lights.transform)); }
            Add<Toggle>("SpotLeftToggle", lights.transform).onValueChanged.AddListener(lights.OnToggleSpotLeft);
            Add<Toggle>("SpotRightToggle", lights.transform).onValueChanged.AddListener(on => lights.OnToggleSpotRight(1));
            Add<Toggle>("DirectionalToggle", lights.transform).onValueChanged.AddListener(on => lights.OnToggleDirectional(2));

            Add<BallAutoChanger>("BallStand", root.transform);
        }

        /// <summary>
        /// A scene's audio import (its object is named after the scene, which it unloads): the general sounds and
        /// music, and a set for each mode.
        /// </summary>
        private static void AudioImportScene()
        {
            SceneAudioImport import = Add<SceneAudioImport>("AudioImport");
            foreach (string set in new[] { "general", "dribbling", "dunking", "shooting", "blocking", "pvp" })
            {
                AudioCollectionDictionary sounds = new AudioCollectionDictionary();
                foreach (SFX sfx in Enum.GetValues(typeof(SFX))) { sounds[sfx] = new AudioClip { name = set + " " + sfx }; }
                Set(import, set + "Collection", sounds);
            }
            AudioBGMDictionary music = new AudioBGMDictionary();
            foreach (BGM bgm in Enum.GetValues(typeof(BGM))) { music[bgm] = new AudioClip { name = "general " + bgm }; }
            Set(import, "generalBgmCollection", music);
        }
    }
}
