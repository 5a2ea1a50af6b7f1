/*
 * Runs a dialogue cutscene as a sequence of segments. Start picks a cutscene key from the player's
 * progress on the current level and fetches its data. VNRoot's loaders then read that data through
 * RetrievedData to bring in the character art and the background. Only after that can StartVN copy
 * the data into currentScene, attach characters to their slots and show segment 0. Each
 * NextSegment call advances segmentNumber and redraws the name, message, characters, top bar and
 * shake. The click after the last segment hands control on through a signal chosen by the cutscene
 * category.
 */
using Garrovio;
using Garrovio.Data;
using Common;
using Common.Extensions;
using Common.Query;
using Common.Signal;
using Common.Utils;
using UnityEngine;
using UnityEngine.UI;
using Garneto;
using System.Collections.Generic;
using System.Collections;

public class VNManager : MonoBehaviour {
    private const string sceneName = "VisualNovel";

    //Image reference
    [SerializeField]
    Transform[] expressionParent;
    /// <summary>
    /// Holds the background sprite given through SetBG and the segment list built by
    /// loadRetrievetoCurrent; segmentNumber indexes into that list.
    /// </summary>
    [SerializeField]
    CutSceneData currentScene;

    private RetrieveCutSceneData retrieveData;

    [SerializeField]
    private Text nameBox;
    [SerializeField]
    private Text messageBox;
    [SerializeField]
    private Image sceneBG;
    [SerializeField]
    private Image chatBox;
    [SerializeField]
    private Animator topBarAnim;
    [SerializeField]
    private GameObject[] topBar;
    [SerializeField]
    private Text[] TopText;

    /// <summary>
    /// Maps each action object's name to that object, across all placed characters; filled in
    /// loadRetrievetoCurrent and looked up by the names in each segment's subCharacters.
    /// </summary>
    private Dictionary<string, GameObject> characterAction = new Dictionary<string, GameObject>();

    /// <summary>
    /// Index of the segment on screen, from 0 to segmentDataList.Count - 1.
    /// </summary>
    private int segmentNumber;
	[SerializeField]
    private UnityEngine.UI.Button nextButton;

    public RetrieveCutSceneData RetrievedData
    {
        get
        {
            return retrieveData;
        }
    }

    //Sequential load of VN
    private GameObject currentSceneObject;

    private const string BG_COLLECTION_PATH = "VNAssets/VNBackground";

	/// <summary>
	/// Registers with Factory; OnDestroy removes the registration again.
	/// </summary>
	void Awake()
	{
		Factory.Register(this);
	}

	// Use this for initialization
	void Start () {
        segmentNumber = 0;
        // VNRoot's loaders read this through RetrievedData, so it must be set before they run; a
        // null result later makes StartVN close at once.
        retrieveData = Factory.Get<VNJsonReader>().getCutSceneData(segmentNeeded());
    }

	void OnDestroy()
	{
		Factory.Clean<VNManager>();
	}

    public void StartVN()
    {
        // VNRoot must already have loaded characters and background, since loadRetrievetoCurrent
        // indexes CharacterActions by name and reads currentScene.BG.
        if (retrieveData != null)
        {
            loadRetrievetoCurrent();
            if (currentScene != null)
            {
                UpdateVNScreen();
            }
        }
        else
        {
            CloseVN();
        }
    }

    private void OnEnable()
    {
        // Re-arms CloseVN each time the object is enabled.
        isClicked = false;
    }

    /// <summary>
    /// In the INITIAL category, no matches and no losses gives INITIAL_PLAY, otherwise any win
    /// gives INITIAL_WIN, else INITIAL_LOSE. Otherwise HasReachedNoStarGoal is combined with the
    /// win count: true with 0 wins gives GAME_LOSE, true with 2 wins GAME_WIN_LOSE, false with 2
    /// wins GAME_WIN_WIN, false with 0 wins GAME_WIN.
    /// </summary>
    private string segmentNeeded()
    {
        LevelProgressionData progression = Factory.Get<PlayerData>().GetProgressionData(Factory.Get<SessionData>().CurrentLevel);

        if (Factory.Get<SessionData>().CutSceneCategory == CutsceneSceneCategory.INITIAL)
        {
            if (progression.totalMatch == 0 && progression.totalLoss == 0)
            {
                return "INITIAL_PLAY";
            }
            if(progression.totalWin > 0)
            {
                return "INITIAL_WIN";
            }
            return "INITIAL_LOSE";
        }
        else
        {
            GameProgressManager gpm = Factory.Get<GameProgressManager>();
            if (gpm.HasReachedNoStarGoal() && progression.totalWin == 0)
            {
                return "GAME_LOSE";
            }
            if (gpm.HasReachedNoStarGoal() && progression.totalWin > 0)
            {
                return "GAME_WIN_LOSE";
            }
            if(progression.totalWin > 0 && !gpm.HasReachedNoStarGoal())
            {
                return "GAME_WIN_WIN";
            }
            return "GAME_WIN";
        }
    }

    /// <summary>
    /// A position code is a side letter plus a number: "L2" gives expressionParent[1] and "R2"
    /// gives expressionParent[3]. Only R or r counts as right, any other letter takes the left
    /// formula, and a non-numeric remainder makes int.Parse throw.
    /// </summary>
    Transform SetCharacterPosition(string position)
    {
        string lradjust = position.Substring(0, 1);
        int ycoor = int.Parse(position.Substring(1));
        if(lradjust == "R" || lradjust == "r")
        {
            return expressionParent[ycoor + 1];
        }
        else
        {
            return expressionParent[ycoor - 1];
        }
    }

    void loadRetrievetoCurrent()
    {
        // List.Capacity cannot be set below the list's Count, so the segment list must hold no
        // more than segmentNumber entries here.
        currentScene.segmentDataList.Capacity = retrieveData.segmentNumber;
        // Unless the data says NO_BG, currentScene.BG must already hold the sprite passed in by
        // VNRoot's background loader through SetBG; the BGCollection scene is then unloaded.
        if(retrieveData.segmentBG != "NO_BG")
        {
            sceneBG.sprite = currentScene.BG;
            S88Scene.UnloadScene(EScene.BGCollection);
        }
        else
        {
            sceneBG.enabled = false;
        }

        var vnRoot = S88Scene.GetScene<VNRoot>(EScene.VisualNovel);

        // charactersPosition and segmentCharacters are parallel: index i places the character
        // named segmentCharacters[i] at the slot coded by charactersPosition[i], and that name
        // must exist in CharacterActions.
        for (int i = 0; i < retrieveData.charactersPosition.Length; i++)
        {
            GameObject character = vnRoot.CharacterActions[retrieveData.segmentCharacters[i]];
            character.transform.SetParent(SetCharacterPosition(retrieveData.charactersPosition[i]));
            //Readjust position since main will be moved
            character.transform.localPosition = Vector3.zero;
            //Readjust rotation

            if(retrieveData.charactersPosition[i].Substring(0,1) == "R" || retrieveData.charactersPosition[i].Substring(0, 1) == "r")
            {
                // A 180-degree turn about the up axis mirrors characters placed on the right.
                character.transform.localRotation = Quaternion.AngleAxis(180, Vector3.up);
            }

            //Store current characterAction to dictionary
            for (int j = 0; j < character.transform.childCount; j++)
            {
                // Every action child starts hidden and is registered by its object name;
                // Dictionary.Add throws if two placed characters have actions with the same name.
                GameObject childChara = character.transform.GetChild(j).gameObject;
                childChara.SetActive(false);
                characterAction.Add(childChara.name, childChara);
            }
        }

        var storedS = retrieveData.segmentLines;


        // One SegmentData is built per entry, in segmentLines' enumeration order, which is the
        // order NextSegment steps through.
        foreach (var eachSegment in storedS)
        {
            SegmentData newSegment = new SegmentData();
            newSegment.segmentSFX = eachSegment.Value.sfxValue;
            newSegment.segmentBGM = eachSegment.Value.bgmValue;
            newSegment.topBarType = eachSegment.Value.topBar;
            newSegment.topBarText = eachSegment.Value.TopBarText;
            newSegment.tailType = eachSegment.Value.tailType;
            newSegment.characterName = eachSegment.Value.name;
            newSegment.conversation = eachSegment.Value.segmentLine;
            // subCharacters gets its own array, filled element by element from the source.
            newSegment.subCharacters = new string[eachSegment.Value.subCharacterAction.Length];
            for(int k = 0; k < eachSegment.Value.subCharacterAction.Length; k++)
            {
                newSegment.subCharacters[k] = eachSegment.Value.subCharacterAction[k];
            }
            newSegment.chatBox = eachSegment.Value.chatbox;
            newSegment.enableShake = eachSegment.Value.enableShake;
            currentScene.segmentDataList.Add(newSegment);
        }

    }

	/// <summary>
	/// Advances while a later segment exists: with 3 segments, clicks move 0 to 1 to 2, and the
	/// third click closes instead. The button is disabled before closing so no further clicks
	/// arrive.
	/// </summary>
	public void NextSegment()
    {
        // no segment is on screen until StartVN: the cut scene can't be closed before it has started
        if (currentScene.segmentDataList.Count == 0)
        {
            return;
        }
        Factory.Get<AudioPlayer>().PlaySFX(SFX.CutsceneClick);
        if (segmentNumber < currentScene.segmentDataList.Count - 1)
        {
            segmentNumber++;

            UpdateVNScreen();
        }
        else
        {
			nextButton.interactable = false;
			CloseVN();
        }
    }

    /// <summary>
    /// Called by VNRoot after the background scene loads; keeping the sprite on currentScene lets
    /// loadRetrievetoCurrent apply it again.
    /// </summary>
    public void SetBG(Sprite bg)
    {
        currentScene.BG = bg;
        sceneBG.sprite = currentScene.BG;
    }

    /// <summary>
    /// Shows the first top bar with the segment's text unless the type is NO_TOP_BAR; such a
    /// segment leaves the bar as it was.
    /// </summary>
    void enableTopbarType()
    {
        //Otomatik deploy using animator
        if(currentScene.segmentDataList[segmentNumber].topBarType != CutScenetopBar.NO_TOP_BAR)
        {
            topBar[0].SetActive(true);
            TopText[0].text = currentScene.segmentDataList[segmentNumber].topBarText;
            topBarAnim.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// If the top bar animator is enabled, sets its Exit flag and waits half a second. The
    /// zero-second wait still defers enableTopbarType past the frame in which UpdateVNScreen
    /// started this coroutine.
    /// </summary>
    IEnumerator updateTopBar()
    {
        if (topBarAnim.enabled)
        {
            topBarAnim.SetBool("Exit", true);
            yield return new WaitForSeconds(0.5f);
        }
        yield return new WaitForSeconds(0.0f);
        enableTopbarType();
    }

    void UpdateTailShark()
    {
        // The same signal object is reused on every call, so earlier parameters are cleared before
        // the speaker's name is added as CharacterName.
        Signal signal = S88Signals.ON_UPDATE_CUT_SCENE;
        signal.ClearParameters();
        signal.AddParameter("CharacterName", currentScene.segmentDataList[segmentNumber].characterName);
        signal.Dispatch();
    }

    /// <summary>
    /// For a shake segment, enables the Animator on the position slot of the first listed action
    /// whose character object is named after the speaker, then the chat box's Animator.
    /// </summary>
    void UpdateShake()
    {
        if (currentScene.segmentDataList[segmentNumber].enableShake)
        {
            for (int i = 0; i < currentScene.segmentDataList[segmentNumber].subCharacters.Length; i++)
            {
                if (characterAction[currentScene.segmentDataList[segmentNumber].subCharacters[i]].transform.parent.name == currentScene.segmentDataList[segmentNumber].characterName)
                {

                    characterAction[currentScene.segmentDataList[segmentNumber].subCharacters[i]].transform.parent.transform.parent.gameObject.GetComponent<Animator>().enabled = true;
                    break;
                }
            }
            chatBox.gameObject.GetComponent<Animator>().enabled = true;
        }
    }

    void UpdateCharacter()
    {
        // Hides the previous segment's actions first; segment 0 has no predecessor.
        if (segmentNumber != 0)
        {
            for (int i = 0; i < currentScene.segmentDataList[segmentNumber - 1].subCharacters.Length; i++)
            {
                characterAction[currentScene.segmentDataList[segmentNumber - 1].subCharacters[i]].SetActive(false);
            }
        }

        for (int i = 0; i < currentScene.segmentDataList[segmentNumber].subCharacters.Length; i++)
        {
            // An action's parent is its character object and its grandparent is the position slot.
            // The slot's parent moves to last sibling for the speaker and to first otherwise, and
            // because UI draws later siblings on top, the speaker appears in front.
            if (characterAction[currentScene.segmentDataList[segmentNumber].subCharacters[i]].transform.parent.name == currentScene.segmentDataList[segmentNumber].characterName)
            {
                characterAction[currentScene.segmentDataList[segmentNumber].subCharacters[i]].transform.parent.transform.parent.transform.parent.transform.SetAsLastSibling();
            }
            else
            {
                characterAction[currentScene.segmentDataList[segmentNumber].subCharacters[i]].transform.parent.transform.parent.transform.parent.transform.SetAsFirstSibling();
            }

            characterAction[currentScene.segmentDataList[segmentNumber].subCharacters[i]].SetActive(true);
        }
    }

    void UpdateChatBox()
    {
        nameBox.text = currentScene.segmentDataList[segmentNumber].characterName;
        messageBox.text = currentScene.segmentDataList[segmentNumber].conversation;
    }

    /// <summary>
    /// Everything here applies at once for segmentNumber except the top bar, which updates a frame
    /// or more later through its coroutine.
    /// </summary>
    void UpdateVNScreen()
    {
        UpdateTailShark();
        UpdateCharacter();
        StartCoroutine(updateTopBar());
        UpdateTailShark();
        UpdateShake();
        UpdateChatBox();
    }

    bool isClicked = false;
    /// <summary>
    /// isClicked lets this run once per enable, so closes from NextSegment and StartVN cannot both
    /// dispatch a signal.
    /// </summary>
    void CloseVN()
    {
        if(isClicked)
        {
            Debug.LogWarningFormat("{0} VNManager::CloseVN CloseVN Blocked by *isClicked* flag to avoid multiple triggers.\n", ColorNames.red.LogHeader("[WARNING]") );
            return;
        }

        isClicked = true;

        // After an INITIAL cutscene, this flags first play and switches the category to LEVEL, so
        // the next cutscene takes the GAME keys in segmentNeeded, then asks for the level to load.
        // Any other category shows the match result.
        if (Factory.Get<SessionData>().CutSceneCategory == CutsceneSceneCategory.INITIAL)
        {
            Factory.Get<PlayerData>().IsFirstPlay(true);
            Factory.Get<SessionData>().UpdateCutScene(CutsceneSceneCategory.LEVEL);
            S88Signals.ON_LOAD_LEVEL_FROM_CUT_SCENE.Dispatch();
        }
        else
        {
            S88Signals.ON_SHOW_RESULT_FROM_CUT_SCENE.Dispatch();
        }
    }

}
