/*
 * Lets an editor pick a progression status for one named level from a drop-down and writes it back
 * into that level's progression data. Start shows the level name, loads the stored status, then
 * subscribes to selection changes.
 */
using Garrovio;
using Garrovio.Data;
using Common.Extensions;
using Common.Utils;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class DataEditorDropDown : MonoBehaviour
{
  public Status Status;
  public string LevelName = string.Empty;

  //  Controls
  public DropDownList DropDown;
  public Text Text;

  void Awake()
  {
    Assertion.AssertNotNull(DropDown);
    Assertion.AssertNotNull(Text);
  }
  
  void Start()
  {
    Text.text = LevelName;
    Status = Factory.Get<PlayerData>().GetProgressionData(LevelName).starsAcquired;
    // Each selection turns the chosen item's caption into a Status, so captions must match Status
    // member names. The new value is stored only while PlayerData is registered. Choosing Unlocked
    // also flags the level as recently unlocked and first-play.
    DropDown.OnSelectionChanged += (index) => {
      string caption = DropDown.Items[index].Caption;
      Status = caption.ToEnum<Status>();

      if (Factory.Has<PlayerData>())
      {
        Factory.Get<PlayerData>().GetProgressionData(LevelName).starsAcquired = Status;
        if(Status.Equals(Status.Unlocked))
        {
        	Factory.Get<PlayerData>().GetProgressionData(LevelName).isRecentyUnlocked = true;
        	Factory.Get<PlayerData>().GetProgressionData(LevelName).firstPlay = true;
        }
      }
    };
  }
}
