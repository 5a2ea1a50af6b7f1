/*
 * Inspector-editable description of a cut scene: a background sprite, a flag to disable it, and a
 * list of segments. Each segment carries music, sound, top bar, speaker, dialogue, supporting
 * characters, chat box style and shake, using the enums declared on SegmentLinesData.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Garrovio;


[Serializable]
public class CutSceneData
{
	public Sprite BG;
	public bool disableBG;
	public List<SegmentData> segmentDataList;
}

[Serializable]
public class SegmentData
{
	public SFX	 segmentSFX;
	public BGM	 segmentBGM;
	public SegmentLinesData.TopBarType topBarType;
	public string topBarText;
	public SegmentLinesData.TailType tailType;
	public string characterName;
	[TextArea(3,5)]
	public string conversation;
	public string[] subCharacters;
	public SegmentLinesData.ChatBoxType chatBox;
	public bool enableShake;

}
