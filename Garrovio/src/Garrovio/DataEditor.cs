/*
 * Provides a debug scene with an Edit button that shows or hides an edit panel. Recognized
 * gestures are mapped to progression and tutorial cheats, and each cheat reports its result in the
 * text label. The gesture listener is added in OnEnable and removed in OnDisable, so gestures are
 * handled only while the scene object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using Garrovio.Data;
using Garrovio.Tutorial;
using Common.Utils;
using Garneto;
using Common.Query;
using Common.Extensions;
using Common.Signal;

namespace Garrovio
{
public class DataEditor : S88Scene
{
  [SerializeField]
  private GameObject editPanel;
  [SerializeField]
  private Text text;

  protected override void Awake()
  {
    base.Awake();

    Assertion.AssertNotNull(editPanel);
    Assertion.AssertNotNull(text);
  }

  protected override void Start()
  {
    base.Start();

    // The panel starts hidden. The Edit button flips it between hidden and shown.
    editPanel.SetActive(false);
  }

  protected override void OnEnable()
  {
    base.OnEnable();

    // Each press inverts the panel's current active state.
    AddButtonHandler(EButtonType.Edit, (parameters) =>
    {
      editPanel.SetActive(!editPanel.activeSelf);
    });

    GameSignals.OnGestureRecognized.AddListener(OnShapeRecognized);
  }

  protected override void OnDisable()
  {
    base.OnDisable();
    GameSignals.OnGestureRecognized.RemoveListener(OnShapeRecognized);
  }

  protected override void OnDestroy()
  {
    base.OnDestroy();
  }

  /// <summary>
  /// The signal must carry a string under "GestureShape" and a boxed float under "GestureAccuracy",
  /// or the casts throw. Shapes other than the four below are only logged.
  /// </summary>
  void OnShapeRecognized(ISignalParameters parameters)
  {
    string shape = (string)parameters.GetParameter("GestureShape");
    float accuracy = (float)parameters.GetParameter("GestureAccuracy");
    
    string logHeader = ColorExtension.LogHeader(ColorNames.green, "[RECOGNIZED]");
    Debug.LogFormat("{0} DataEditor::OnShapeRecognized Shape:{1} Accuracy:{2}\n", logHeader, shape, accuracy);
    
    // The mapping is: "and" unlocks all levels, "greaterThan" unlocks the next one, "a" locks all
    // levels, and "triangle" toggles tutorials.
    if (shape.Equals("and"))
    {
    	UnlockAllLevels();
    }
    else if (shape.Equals("greaterThan"))
    {
    UnlockNextLevel();
    }
    else if (shape.Equals("a"))
    {
    LockAllLevels();
    }
    else if (shape.Equals("triangle"))
    {
      ToggleTutorial();
    }
  }

  void UnlockAllLevels()
  {
    text.text = "Unlocked all levels";
    Factory.Get<PlayerData>().UnlockAllLevels();
  }

  /// <summary>
  /// The label shows whatever level name PlayerData returns for the level it unlocked.
  /// </summary>
  void UnlockNextLevel()
  {
    string unlockedLevel = Factory.Get<PlayerData>().UnlockNextLevel();
    text.text = string.Format("Level:{0} Unlocked", unlockedLevel);
  }

  void LockAllLevels()
  {
    text.text = "Locked all levels";
    Factory.Get<PlayerData>().LockAllLevels();
  }

  /// <summary>
  /// Acts as a toggle across seven tutorials. If every one reports saved or active, all seven are
  /// set Complete and the label reads "Tutorial Disabled". If any one does not, all seven are reset
  /// to Inactive. For example, if six report done but DunkingTutorial does not, all seven become
  /// Inactive and the label reads "Tutorial Enabled". The name strings must match the tutorial
  /// identifiers used by TutorialBase.
  /// </summary>
  void ToggleTutorial()
  {
    var isMainMenuTutorialDone = TutorialBase.HasSavedOrActiveTutorial("MainMenuTutorial");
    var isLevelMapViewTutorialDone = TutorialBase.HasSavedOrActiveTutorial("LevelMapTutorial");
    var isDribblingTutorialDone = TutorialBase.HasSavedOrActiveTutorial("DribblingTutorial");
    var isShootingTutorialDone = TutorialBase.HasSavedOrActiveTutorial("ShootingTutorial");
    var isBlockingTutorialDone = TutorialBase.HasSavedOrActiveTutorial("BlockingTutorial");
    var isDunkingTutorialDone = TutorialBase.HasSavedOrActiveTutorial("DunkingTutorial");
    var isOneVOneTutorialDone = TutorialBase.HasSavedOrActiveTutorial("OneVOneTutorial");

    if (isMainMenuTutorialDone
        && isLevelMapViewTutorialDone
        && isDribblingTutorialDone
        && isShootingTutorialDone
        && isBlockingTutorialDone
        && isDunkingTutorialDone
        && isOneVOneTutorialDone
        )
    {
     TutorialBase.UpdateTutorialStatus("MainMenuTutorial", TutorialStatus.Complete);
     TutorialBase.UpdateTutorialStatus("LevelMapTutorial", TutorialStatus.Complete);
     TutorialBase.UpdateTutorialStatus("DribblingTutorial", TutorialStatus.Complete);
     TutorialBase.UpdateTutorialStatus("ShootingTutorial", TutorialStatus.Complete);
     TutorialBase.UpdateTutorialStatus("BlockingTutorial", TutorialStatus.Complete);
     TutorialBase.UpdateTutorialStatus("DunkingTutorial", TutorialStatus.Complete);
     TutorialBase.UpdateTutorialStatus("OneVOneTutorial", TutorialStatus.Complete);
     text.text = "Tutorial Disabled";
    }
    else
    {
     TutorialBase.UpdateTutorialStatus("MainMenuTutorial", TutorialStatus.Inactive);
     TutorialBase.UpdateTutorialStatus("LevelMapTutorial", TutorialStatus.Inactive);
     TutorialBase.UpdateTutorialStatus("DribblingTutorial", TutorialStatus.Inactive);
     TutorialBase.UpdateTutorialStatus("ShootingTutorial", TutorialStatus.Inactive);
     TutorialBase.UpdateTutorialStatus("BlockingTutorial", TutorialStatus.Inactive);
     TutorialBase.UpdateTutorialStatus("DunkingTutorial", TutorialStatus.Inactive);
     TutorialBase.UpdateTutorialStatus("OneVOneTutorial", TutorialStatus.Inactive);
     text.text = "Tutorial Enabled";
    }
  }
}
}
