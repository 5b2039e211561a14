/*
 * Keeps a string-to-FontSaveInfo map on a component as two parallel serialized lists, since Unity
 * does not serialize Dictionary. SetDataDictionary flattens a map into the lists, and
 * GetDictionary rebuilds it index by index.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class SaveDataType : MonoBehaviour {

  [SerializeField]
  List<string> keyList = new List<string>();
  [SerializeField]
  List<FontSaveInfo> valueList = new List<FontSaveInfo>();

  public void SetDataDictionary(Dictionary<string, FontSaveInfo> dic)
  {
  keyList.Clear();
  valueList.Clear();
    foreach ( KeyValuePair<string, FontSaveInfo> keyValue in dic )
    {
      keyList.Add(keyValue.Key);
      valueList.Add(keyValue.Value);
    }
  }

  public Dictionary<string, FontSaveInfo> GetDictionary()
  {
    // If the list lengths differ, this returns null instead of a partial map.
    if ( keyList.Count != valueList.Count )
      return null;
    Dictionary<string, FontSaveInfo> dic = new Dictionary<string, FontSaveInfo>();
    for ( int i = 0; i < keyList.Count; i++ )
    {
      // Indexer assignment lets a repeated key keep the later value instead of throwing.
      dic[keyList[i]] = valueList[i];
    }
    return dic;
  }
}
