/*
 * Maps background codes to sprites listed in the inspector, and keeps the component registered
 * with Factory from Awake until OnDestroy.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class BGCollectionData{
	public string BgCode;
	public Sprite BG;
}

public class BackgroundCollection : MonoBehaviour
{

	[SerializeField]
	private List<BGCollectionData> BgCollection;

    void Awake()
    {
        Common.Utils.Factory.Register<BackgroundCollection>(this);
    }
    void OnDestroy()
    {
        Common.Utils.Factory.Clean<BackgroundCollection>();
    }

	public Sprite getBG(string KeyCode){
		// An unknown code makes Find return null and the .BG access throw; for duplicate codes,
		// the first entry wins.
		return BgCollection.Find(bg => bg.BgCode == KeyCode).BG;
	}

}
