/*
 * Static logging switch; Log returns at once while SLogEnabled is false.
 */
using UnityEngine;

public class SLog {
	
	public static bool SLogEnabled = false;

	public static void Log(object message)
	{
		if (SLogEnabled == false)
			return;
	}
}
