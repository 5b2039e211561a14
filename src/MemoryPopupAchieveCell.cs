/*
 * Keeps the listener given to SetData and reports a count of 1 for a new or gift item under the
 * achievement category.
 */
using UnityEngine;
using System;

public class MemoryPopupAchieveCell : MonoBehaviour {

	private Action<CallBackClass> callback;
	public void SetData(MemoryCell memoryCell, Action<CallBackClass> _callback)
	{
		this.callback = _callback;
	}


	private void Callback(CallBackClass.ValueType valueType)
	{
		this.callback( new CallBackClass( CallBackClass.CategoryType.AchieveTab, valueType , 1 ));
	}
}
