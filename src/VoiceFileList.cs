/*
 * Holds serialized lists of voice file names and a country code enum. The two dictionaries are
 * NonSerialized, so they are not saved with the object and stay null until code fills them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class VoiceFileList : MonoBehaviour {
    public enum CountryType
    {
		EN = 0,
        KR = 1,
        JP = 2,
    }
	
    public List<string> battleVoiceFiles;
    public List<string> scriptVoiceFiles;
	public List<string> inGameFiles;
    [NonSerialized]
    public Dictionary<string, List<string>> dicBattleVoice;
    [NonSerialized]
    public Dictionary<string, List<string>> dicScriptVoice;
}
