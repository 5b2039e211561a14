// Stand-in for the Facebook SDK (FB, FBResult, namespace Facebook): it starts, but nobody can sign in here, so sign-in, deep links and sharing answer "not signed in".
using System.Collections.Generic;
using Facebook;

namespace Facebook
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate(FBResult result);
}

public class FBResult
{
	public FBResult(string text, string error)
	{
		Text = text;
		Error = error;
	}

	/// <summary>The answer's body, null when there is none.</summary>
	public string Text { get; private set; }

	/// <summary>Why the call failed, null when it succeeded.</summary>
	public string Error { get; private set; }
}

public class FB
{
	const string NotSignedIn = "not signed in";

	public static bool IsInitialized { get; private set; }

	public static bool IsLoggedIn
	{
		get { return false; }
	}

	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
	{
		IsInitialized = true;
		if (onInitComplete != null)
			onInitComplete();
	}

	public static void ActivateApp()
	{
	}

	public static void Login(string scope, FacebookDelegate callback)
	{
		Answer(callback);
	}

	public static void GetDeepLink(FacebookDelegate callback)
	{
		Answer(callback);
	}

	public static void Feed(string toId, string link, string linkName, string linkCaption, string linkDescription, string picture, string mediaSource, string actionName, string actionLink, string reference, Dictionary<string, string[]> properties, FacebookDelegate callback)
	{
		Answer(callback);
	}

	static void Answer(FacebookDelegate callback)
	{
		if (callback != null)
			callback(new FBResult(null, NotSignedIn));
	}
}
