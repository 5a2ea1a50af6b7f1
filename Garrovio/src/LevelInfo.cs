/*
 * Inspector-serialized level data: display text, icon, event number, three enable flags and XML
 * file name.
 */
using UnityEngine;
[System.Serializable]
public class LevelInfo {
	public Sprite gameIcon;
	public string gameTitle;
	public string gameDescription;
	public string gameDifficulty;
	public int eventNumber;
	public bool expEnable;
	public bool moneyEnable;
	public bool pearlEnable;
	public string xmlFile;
}
