/*
 * Defines string codes for character actions in cut scenes, and a scene component that maps such
 * codes to prefabs set in the inspector. CharacterActionCollection registers itself with Factory
 * in Awake and clears that registration in OnDestroy, so other code can fetch it and ask for a
 * prefab by code.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/*
 * This class serves as a global variable for action codes used in cut scene
 * 
 * */
public class ActionCodeList{

	public const string BOYPANA_NORMAL = "BoyPanaNormal";
	public const string BOYPANA_WIN = "BoyPanaWin";
	public const string BOYPANA_LOSE = "BoyPanaLose";
	public const string CROCO_NORMAL = "CrocoMartinNormal";
	public const string CROCO_WIN = "CrocoMartinWin";
	public const string CROCO_LOSE = "CrocoLose";
	public const string GARDO_NORMAL = "GardoNormal";
	public const string GARDO_WIN = "GardoWin";
	public const string GARDO_LOSE = "GardoLose";
	public const string KAPREDI_NORMAL = "KaprediNormal";
	public const string KAPREDI_WIN = "KaprediWin";
	public const string KAPREDI_LOSE = "KaprediLose";
}

[Serializable]
public class ActionCollectionData{
	public string codeName;
	public GameObject actionPrefab;
}

public class CharacterActionCollection : MonoBehaviour{

	public List<ActionCollectionData> ActionCollectionList;
    void Awake()
    {
        Common.Utils.Factory.Register<CharacterActionCollection>(this);
    }
    void OnDestroy()
    {
        Common.Utils.Factory.Clean<CharacterActionCollection>();
    }

	public GameObject getActionPrefab(string action_code){

		// List.Find returns null when no entry has this codeName, so an unknown code throws
		// NullReferenceException on the .actionPrefab access; with duplicate codes, the first
		// entry in the list wins.
		return ActionCollectionList.Find(actionPrefab => actionPrefab.codeName == action_code).actionPrefab;
	}
}
