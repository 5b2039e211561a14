using UnityEngine;

/// <summary>
/// Lets several listeners receive the engine's log messages: the engine takes one log callback,
/// so this registers its own and hands each message to every listener added to logCallbacks.
/// </summary>
public static class SystemLogCallbackManager
{
	static Application.LogCallback callbacks;

	public static event Application.LogCallback logCallbacks
	{
		add
		{
			callbacks += value;
			Application.RegisterLogCallback(Dispatch);
		}
		remove
		{
			callbacks -= value;
		}
	}

	static void Dispatch(string condition, string stackTrace, LogType type)
	{
		Application.LogCallback cb = callbacks;
		if (cb != null)
			cb(condition, stackTrace, type);
	}
}
