/*
 * Opens the authoring and test scenes with the runner's load command and checks what they write to
 * and read back from the game's data folder: level and pattern files, gestures, Bezier shapes and
 * a binary file. The DataEditor test draws gestures, taken from a shared table, to toggle
 * tutorials and lock or unlock levels. It checks the effects in PlayerPrefs and PlayerData.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Common.Utils;
using Garrovio.Data;
using PDollarGestureRecognizer;
using UnityEngine;
using Xunit;

namespace Garrovio.Tests
{
    /// <summary>The authoring and test scenes no flow loads, opened with `load`.</summary>
    public class ToolsTests
    {
        private static string Draw(string shape)
        {
            // The coordinates are formatted with the invariant culture, so decimals use a dot
            // whatever the machine's locale; the points 1.5 and 2 give "draw 1.5 2".
            return "draw " + string.Join(" ", Player.SceneTable.DataEditorGestures[shape].Select(v => v.ToString(CultureInfo.InvariantCulture)));
        }

        [Fact]
        public void LevelWriterWritesTheLevelsAndPatternsThatTheReaderReadsBack()
        {
            Game game = new Game().Run("wait 1", "load LevelWriter", "click Save");
            // Save writes eight level XML files and at least one dribbling, blocking and gesture
            // pattern.
            Assert.Equal(8, Directory.GetFiles(Path.Combine(game.Data, "Levels"), "*.xml").Length);
            Assert.True(File.Exists(Path.Combine(game.Data, "DribblingPatterns", "Dribbling_Easy_01.json")));
            Assert.True(File.Exists(Path.Combine(game.Data, "BlockingPatterns", "Blocking_Easy_01.json")));
            Assert.True(File.Exists(Path.Combine(game.Data, "GesturePatterns", "Dunking_Easy_01.json")));

            game.Run("click Read");
            Assert.Contains("Read level001 TrainingDribbling, level002 TrainingShooting", game.Screen);
            Assert.Contains("5 dribbling and 5 blocking patterns", game.Screen);
            // The level held in LevelManager is compared field by field with the one read back
            // from its saved file.
            LevelData written = Factory.Get<LevelManager>().levels.Find(l => l.Name == "level002");
            LevelData read = Factory.Get<LevelReader>().ReadLevelFromFile(Path.Combine(game.Data, "Levels", "level002.xml"));
            Assert.Equal(written.ShootingMeterDuration, read.ShootingMeterDuration);
            Assert.Equal(written.ShootingInitialSwipeLength, read.ShootingInitialSwipeLength);
            Assert.Equal(written.Star3Requirement, read.Star3Requirement);
            DribblingLevelData pattern = Factory.Get<LevelReader>().ReadDribblingPattern(File.ReadAllText(Path.Combine(game.Data, "DribblingPatterns", "DribblingTutorial.json")));
            Assert.Equal(0.5f, pattern.NodeDelays[0][0]);
            // The dribbling pattern read from JSON must match the one in DribblingLevel, both its
            // first delay and its row nodes.
            Assert.Equal(Factory.Get<DribblingLevel>().DribblingPatterns.Find(p => p.Name == "DribblingTutorial").RowNodes, pattern.RowNodes);
        }

        [Fact]
        public void DataEditorsHiddenGesturesUnlockAndLockLevelsAndToggleTheTutorials()
        {
            Game game = new Game().Boot();
            // level002 starts locked, so the unlock gestures have something to change.
            Factory.Get<PlayerData>().CreateNextLevel("level002", Status.Locked);
            game.Run("load DataEditor", "wait 1", "click Edit");
            Assert.Contains("Name [text \"level002\"]", game.Screen);

            game.Run(Draw("triangle"), "wait 1");
            Assert.Contains("Message [text \"Tutorial Enabled\"]", game.Screen);
            // The first triangle enables the tutorials and the second disables them; a default of
            // -1 makes a missing PlayerPrefs key fail the check.
            Assert.Equal(0, PlayerPrefs.GetInt("DunkingTutorial", -1));
            game.Run(Draw("triangle"), "wait 1");
            Assert.Contains("Message [text \"Tutorial Disabled\"]", game.Screen);
            Assert.Equal(1, PlayerPrefs.GetInt("MainMenuTutorial", -1));

            game.Run(Draw("greaterThan"), "wait 1");
            // Each shape acts on the level being edited or on all levels, and its effect shows in
            // the level's progression status.
            Assert.Contains("Message [text \"Level:level002 Unlocked\"]", game.Screen);
            Assert.Equal(Status.Unlocked, Factory.Get<PlayerData>().GetProgressionData("level002").starsAcquired);
            game.Run(Draw("a"), "wait 1");
            Assert.Contains("Message [text \"Locked all levels\"]", game.Screen);
            Assert.Equal(Status.Locked, Factory.Get<PlayerData>().GetProgressionData("level002").starsAcquired);
            game.Run(Draw("and"), "wait 1");
            Assert.Contains("Message [text \"Unlocked all levels\"]", game.Screen);
            Assert.Equal(Status.Unlocked, Factory.Get<PlayerData>().GetProgressionData("level002").starsAcquired);
        }

        [Fact]
        public void GestureRecorderRecognisesADrawnStrokeAndSavesItAsANewGesture()
        {
            const string v = "draw 660 840 674 812 810 540 960 240 1110 540 1260 840";
            Game game = new Game().Run("wait 1", "load GestureRecorder", "wait 1", v, "wait 1");
            // The drawn stroke is first matched to an existing VShape gesture.
            Assert.Contains("GestureRecorder::RecognizeGesture GestureName:VShape", game.Log.ToString());
            Assert.Contains("Marker 13 [at ", game.Screen);

            // Record saves the last stroke under the name Recorded, and drawing the same stroke
            // again is then matched to that new gesture.
            game.Run("click Record");
            Gesture saved = GestureIO.ReadGestureFromXML(File.ReadAllText(Path.Combine(game.Data, "Gestures", "Recorded.xml")));
            Assert.Equal("Recorded", saved.Name);
            game.Run(v, "wait 1");
            Assert.Contains("GestureRecorder::RecognizeGesture GestureName:Recorded", game.Log.ToString());
        }

        [Fact]
        public void GestureDrawerExportsItsCurveAndRecordsTheBallsAsAGesture()
        {
            Game game = new Game().Run("wait 1", "load GestureDrawer", "wait 1");
            Assert.Equal(10, game.Screen.Split('\n').Count(l => l.Contains("Ball(Clone) [at ")));
            game.Run("click Draw");

            Dictionary<string, object> shape = (Dictionary<string, object>)MiniJSON.Json.Deserialize(File.ReadAllText(Path.Combine(game.Data, "BezierShapes", "Wave.json")));
            Assert.Equal("Wave", shape["Name"]);
            List<Dictionary<string, object>> points = ((List<object>)shape["Points"]).Cast<Dictionary<string, object>>().ToList();
            Assert.Equal(new[] { "PointLeft", "PointMiddle", "PointRight" }, points.Select(p => (string)p["Name"]));
            Assert.Equal("0.5,-1,0", points[1]["Handle2"]);
            string xml = File.ReadAllText(Path.Combine(game.Data, "Gestures", "Wave.xml"));
            Assert.Equal("Wave", GestureIO.ReadGestureFromXML(xml).Name);
            // Splitting on the Point element gives one more part than there are points, so ten
            // points match the ten balls on screen.
            Assert.Equal(10, xml.Split("<Point ").Length - 1);
            // The drawer's recorder keeps the new gesture in memory as well as on disk.
            Assert.Contains(Object.FindObjectOfType<GestureDrawer>().GetComponentInChildren<GestureRecorder>().RecordedGestures, g => g.Name == "Wave");
        }

        [Fact]
        public void FormatterTestSavesAndLoadsItsBinaryFile()
        {
            Game game = new Game().Run("load FormatterTest", "click Save");
            Assert.True(File.Exists(Path.Combine(game.Data, "Chuful", "Test.chufs")));

            FieldInfo field = typeof(FormatterTest).GetField("formattedClass", BindingFlags.Instance | BindingFlags.NonPublic);
            FormatterTest test = Object.FindObjectOfType<FormatterTest>();
            // The private field is replaced with a fresh object before Load, so the values checked
            // after Load can only have come from the file.
            field.SetValue(test, new TestFormattedClass { Name = "Test" });
            game.Run("click Load");
            TestFormattedClass loaded = (TestFormattedClass)field.GetValue(test);
            Assert.Equal(7, loaded.PropertyIntA);
            Assert.Equal(11, loaded.PropertyIntB);
            Assert.Equal(1.5f, loaded.Objects.Single().X);
        }

        [Fact]
        public void PreloadTestLoadsLeftAndRightThroughThePreloaderThenLeftAlone()
        {
            // After 0.6 seconds the Left, Right and System scenes are all loaded; one second later
            // only Left remains, with its single text.
            Game game = new Game().Run("wait 1", "load PreloadTest", "wait 0.6");
            Assert.Contains("Scene Left", game.Screen);
            Assert.Contains("Scene Right", game.Screen);
            Assert.Contains("Scene System", game.Screen);
            game.Run("wait 1");
            Assert.Equal("Scene Left\n  Left [text \"Left scene\"]\n", game.Screen.Replace("\r", ""));
        }
    }
}
