// Stand-in for the Twitter sharing plug-in (SPTwitter): it starts, but nobody can sign in to Twitter here, so sign-in and posting answer with their failure events.
using System;
using System.Collections.Generic;
using UnityEngine;

public class SPTwitter
{
	static SPTwitter s_instance;

	readonly Dictionary<string, List<Action>> m_listeners = new Dictionary<string, List<Action>>();

	public static SPTwitter instance
	{
		get
		{
			if (s_instance == null)
				s_instance = new SPTwitter();
			return s_instance;
		}
	}

	public bool IsAuthed
	{
		get { return false; }
	}

	public void addEventListener(string eventName, Action handler)
	{
		List<Action> list;
		if (!m_listeners.TryGetValue(eventName, out list))
		{
			list = new List<Action>();
			m_listeners[eventName] = list;
		}
		list.Add(handler);
	}

	void Dispatch(string eventName)
	{
		List<Action> list;
		if (!m_listeners.TryGetValue(eventName, out list))
			return;
		foreach (Action handler in list.ToArray())
			handler();
	}

	public void Init()
	{
		Dispatch("twitter_inited");
	}

	public void AuthenticateUser()
	{
		Dispatch("authentication_failed");
	}

	public void Post(string message, Texture2D image)
	{
		Dispatch("post_failed");
	}
}
