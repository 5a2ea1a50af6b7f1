/*
 * Loads the cut-scene script for the current level from a JSON TextAsset at Resources path
 * VN/<level> and turns it into typed data. VNJsonReader parses it in Awake, before registering
 * with Factory, into a dictionary keyed by segment. Each segment stores its background, type,
 * character names and positions, and its lines keyed by the letters A, B, C and onward.
 * SegmentLinesData and RetrieveCutSceneData hold the JSON key names and the typed fields.
 * getCutSceneData returns null for a key that was not loaded.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MiniJSON;
using System.IO;
using Garrovio;
using Common.Extensions;


/*
 * This class serves as an abstraction for the controller storage for json data
 * */
public class SegmentLinesData{
	
	/// <summary>
	/// Keys read from each lettered line object inside a segment.
	/// </summary>
	public const string CHARACTER_NAME = "CharacterName";
	public const string CHARACTER_LINE = "CharacterLine";
	public const string SUB_CHARACTER = "CharacterAction";

	public const string BGM_KEY = "BGM";
	public const string SFX_KEY = "SFX";
	public const string TOPBAR_KEY = "TopBar";
	public const string TOPTEXT_KEY = "TopText";
	public const string TAIL_TYPE_KEY = "TailType";
	public const string CHAT_BOX_KEY = "ChatBox";
	public const string SHAKE_KEY = "Shake";

	public String name;
	public String segmentLine;
	public String[] subCharacterAction;

	public SFX sfxValue;
	public BGM bgmValue;
	public TopBarType topBar;
	public String TopBarText;
	
	public TailType tailType;
	public ChatBoxType chatbox;
	
	public bool enableShake;

	public enum TopBarType{
		None,
		Small,
		Medium,
		Large
	}

	public enum TailType{
		None,
		Shark,
		Bubble
	}

	public enum ChatBoxType{
		Box1,
		Box2,
		Box3,
		Box4,
		Box5
	}
}

/*
 * This class serves as an abstraction for the controller storage for json data
 * */
public class RetrieveCutSceneData{
	
	/// <summary>
	/// Keys read from each top-level segment object.
	/// </summary>
	public const string SEGMENT_TYPE = "SegmentType";
	public const string SEGMENT_BG = "SegmentBG";
	public const string SEGMENT_NUMBER = "SegmentNumber";
	public const string SEGMENT_LINE = "SegmentLines";
	public const string SEGMENT_CHARACTERS = "Characters";
	public const string CHARACTERS_POSITION = "Position";

	public String segmentType;
	public String segmentBG;
	public String[] segmentCharacters;
	public String[] charactersPosition;
	public int segmentNumber;
	public Dictionary<String,SegmentLinesData> segmentLines;

}

public class VNJsonReader : MonoBehaviour
{
	
	private const string VN_COLLECTION_PATH_EXT = "VNCollection";
	private const string VN_FILE_TYPE = "json";
	
	private string segmentType;
	private string vnCollectionPath;
	private string vnName;

	/// <summary>
	/// Filled by Create and keyed by each top-level JSON key, not by the SegmentType value inside
	/// it; 7 is only the initial capacity.
	/// </summary>
	private Dictionary<String, RetrieveCutSceneData> segmentCollection = new Dictionary<string, RetrieveCutSceneData>(7);

	/// <summary>
	/// Line objects are named by letter in order, so a segment can hold at most 26 lines; a larger
	/// SegmentNumber makes LINE_KEY[i] throw IndexOutOfRangeException, which loadJSONFile catches.
	/// </summary>
	private string[] LINE_KEY = new string[]{"A", "B", "C", "D", "E", "F", "G", "H",
		"I", "J", "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z"
	};
    /// <summary>
    /// Completed in Awake by appending the current level name, e.g. VN/ plus the level value.
    /// </summary>
    private string RESOURCES_VN = "VN/";

	void Awake(){
		vnName = Common.Utils.Factory.Get<Garrovio.Data.SessionData>().CurrentLevel;

        RESOURCES_VN += vnName;

		// This path appears only in the log message for a missing resource; loading itself reads
		// from Resources.
		vnCollectionPath = string.Format("{0}/{1}/{2}.{3}", Application.persistentDataPath, VN_COLLECTION_PATH_EXT, vnName,VN_FILE_TYPE);
		loadJSONFile();
        // Registered after loading, so by the time other code can fetch the reader from Factory,
        // parsing has already run.
        Common.Utils.Factory.Register<VNJsonReader>(this);
	}
    void OnDestroy()
    {
        Common.Utils.Factory.Clean<VNJsonReader>();
    }
	
	public RetrieveCutSceneData getCutSceneData(string segmentType){
		RetrieveCutSceneData data;
		return segmentCollection.TryGetValue(segmentType, out data) ? data : null;
	}

	private void loadJSONFile(){
		try{
            // Resources.Load returns null when no TextAsset exists at the path, which is given
            // without a file extension.
            if (Resources.Load<TextAsset>(RESOURCES_VN) != null) {
                string jsonData = Resources.Load<TextAsset>(RESOURCES_VN).ToString();
                Create (jsonData);
			}else{
				Debug.Log("FileDoesNotExist" + vnCollectionPath);
				return;
			}
		}catch(System.IndexOutOfRangeException){
			return;
		}
		catch(System.IO.DirectoryNotFoundException){
			return;
		}
		
	}

	private void Create(string jsonData){

		// MiniJSON yields Dictionary<string, object> for objects, List<object> for arrays, and
		// string and bool for their JSON types, which the casts below rely on.
		var Dict = Json.Deserialize (jsonData) as Dictionary<string, object>;
		Dictionary<String, object> segmentLinesBuilder;

		foreach(KeyValuePair<String, object> segmentLines in Dict){
			var linesDict = (Dictionary<String, object>) segmentLines.Value;

			string segmentTypeKey = segmentLines.Key;

			// Characters and Position are parallel arrays read by the same index, so Position
			// needs at least as many entries as Characters, and any extra entries are ignored.
			var tempCharsList = (List<object>) linesDict[RetrieveCutSceneData.SEGMENT_CHARACTERS];
			var tempCharsPositionList = (List<object>) linesDict[RetrieveCutSceneData.CHARACTERS_POSITION];

			RetrieveCutSceneData serverSegments = new RetrieveCutSceneData();
			serverSegments.segmentType = (string) linesDict[RetrieveCutSceneData.SEGMENT_TYPE];
			serverSegments.segmentBG = (string) linesDict[RetrieveCutSceneData.SEGMENT_BG];
			// SegmentNumber must be a JSON string holding a number; for example, "3" gives 3, so
			// lines A, B and C are read and any later letters are ignored.
			serverSegments.segmentNumber = int.Parse((string) linesDict[RetrieveCutSceneData.SEGMENT_NUMBER]);

			serverSegments.charactersPosition = new string[tempCharsList.Count];
			serverSegments.segmentCharacters = new string[tempCharsList.Count];

			for(int i = 0; i < tempCharsList.Count; i ++){
				serverSegments.segmentCharacters[i] = (string) tempCharsList[i];
				serverSegments.charactersPosition[i] = (string) tempCharsPositionList[i];
			}
			serverSegments.segmentLines = new Dictionary<string, SegmentLinesData> (serverSegments.segmentNumber);
			for(int i = 0; i < serverSegments.segmentNumber; i ++){
				
				// Each line object must exist under its letter; a gap throws KeyNotFoundException.
				segmentLinesBuilder = (Dictionary<String, object>)linesDict[LINE_KEY[i]];

				var tempSubCharsList = (List<object>) segmentLinesBuilder[SegmentLinesData.SUB_CHARACTER];

				SegmentLinesData segmentLineData = new SegmentLinesData();

				segmentLineData.bgmValue = ((string) segmentLinesBuilder[SegmentLinesData.BGM_KEY]).ToEnum<BGM>();
				segmentLineData.sfxValue = ((string) segmentLinesBuilder[SegmentLinesData.SFX_KEY]).ToEnum<SFX>();
			
				segmentLineData.topBar = ((string) segmentLinesBuilder[SegmentLinesData.TOPBAR_KEY]).ToEnum<SegmentLinesData.TopBarType>();
				segmentLineData.TopBarText = (string) segmentLinesBuilder[SegmentLinesData.TOPTEXT_KEY];
				segmentLineData.tailType = ((string) segmentLinesBuilder[SegmentLinesData.TAIL_TYPE_KEY]).ToEnum<SegmentLinesData.TailType>();
			
				segmentLineData.name = ((string) segmentLinesBuilder[SegmentLinesData.CHARACTER_NAME]);
				segmentLineData.segmentLine = ((string) segmentLinesBuilder[SegmentLinesData.CHARACTER_LINE]);
			

				segmentLineData.subCharacterAction = new string[tempSubCharsList.Count];
				for(int j = 0; j < tempSubCharsList.Count; j ++){
					segmentLineData.subCharacterAction[j] = (string) tempSubCharsList[j];
			}
			
				segmentLineData.chatbox = ((string) segmentLinesBuilder[SegmentLinesData.CHAT_BOX_KEY]).ToEnum<SegmentLinesData.ChatBoxType>();
				// Shake must be a JSON true or false, because the cast to bool fails on any other
				// type.
				segmentLineData.enableShake = (bool) segmentLinesBuilder[SegmentLinesData.SHAKE_KEY];
			
				// LINE_KEY entries are distinct, so Add never meets a duplicate within one
				// segment.
				serverSegments.segmentLines.Add(LINE_KEY[i], segmentLineData);
		}
		
			// A segment is added only after all its lines are parsed, so a failure midway keeps
			// the earlier segments but none of the failing one.
			segmentCollection.Add(segmentTypeKey, serverSegments);
		}
	}
}
