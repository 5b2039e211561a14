// Stand-in for the HSP platform SDK (HSPCore): sign-in, sign-out and account mapping answered on this machine with a member number kept in the data folder, so the game's own sign-in code runs.
using System;
using System.Collections.Generic;
using System.IO;

public class HSPCore
{
	/// <summary>The account kinds; the first name of each value is the one ToString gives (the game stores it and reads it back).</summary>
	public enum HSPLoginType
	{
		NONE = 0,
		GUEST = 1,
		GOOGLE = 2,
		FACEBOOK = 3,
		HSPLoginTypeGuest = GUEST,
		HSPLoginType_Guest = GUEST,
		TYPE_GOOGLE = GOOGLE,
		TYPE_FACEBOOK = FACEBOOK,
	}

	public enum HSPOAuthProviderType
	{
		HSPOAuthProviderTypeNone = 0,
		HSPOAuthProviderTypeGuest = 1,
		HSPOAuthProviderTypeGoogle = 2,
		HSPOAuthProviderTypeFacebook = 3,
		AUTH_CLIENT_TYPE_GAMECENTER = 4,
		GUEST = HSPOAuthProviderTypeGuest,
		GOOGLE_USER = HSPOAuthProviderTypeGoogle,
		FACEBOOK_USER = HSPOAuthProviderTypeFacebook,
	}

	/// <summary>Which provider the current account is tied to by RequestMappingToAccount.</summary>
	public enum HSPMappingType
	{
		HSPMappingType_MappingToNexon = 0,
		HSPMappingTypeRemapping = 1,
		HSPMappingTypeSignup = 2,
		MAPPING_TYPE_FACEBOOK = HSPMappingTypeRemapping,
		MAPPING_TYPE_GOOGLE = HSPMappingTypeSignup,
	}

	public interface HSPAfterLoginListener
	{
		void OnAfterLogin();
	}

	/// <summary>Result code when a call needs a signed-in account and there is none.</summary>
	public const int NotLoggedInCode = 1;

	static HSPCore instance;

	readonly List<HSPAfterLoginListener> afterLoginListeners = new List<HSPAfterLoginListener>();
	// Providers tied to a member number by a mapping in this run.
	readonly Dictionary<HSPLoginType, long> mapped = new Dictionary<HSPLoginType, long>();
	readonly HSPServiceProperties serviceProperties = new HSPServiceProperties();
	long memberNo;
	HSPLoginType loginType = HSPLoginType.NONE;
	HSPLoginType lastLoginType = HSPLoginType.NONE;

	public static bool IsLoggedIn
	{
		get { return instance != null && instance.loginType != HSPLoginType.NONE; }
	}

	/// <summary>Creates the SDK object; true when it is ready.</summary>
	public static bool CreateInstance()
	{
		if (instance == null)
			instance = new HSPCore();
		return true;
	}

	/// <summary>The SDK object, made on first use when the game signed in without the platform (its account screens).</summary>
	public static HSPCore GetInstance()
	{
		CreateInstance();
		return instance;
	}

	/// <summary>Signs in with the given provider: the account is the data folder's, its member number kept there.</summary>
	public void Login(HSPOAuthProviderType provider, HSPLoginCB callback, object reserved = null)
	{
		HSPLoginType type;
		switch (provider)
		{
			case HSPOAuthProviderType.HSPOAuthProviderTypeGoogle: type = HSPLoginType.GOOGLE; break;
			case HSPOAuthProviderType.HSPOAuthProviderTypeFacebook: type = HSPLoginType.FACEBOOK; break;
			case HSPOAuthProviderType.HSPOAuthProviderTypeGuest: type = HSPLoginType.GUEST; break;
			default:
				Answer(callback, new HSPResult(NotLoggedInCode, "provider not available"));
				return;
		}
		SignIn(type, callback);
	}

	/// <summary>Signs in again with the provider of the last sign-in (a guest account when there was none).</summary>
	public void Login(bool manualLogin, HSPLoginCB callback, object reserved)
	{
		SignIn(lastLoginType == HSPLoginType.NONE ? HSPLoginType.GUEST : lastLoginType, callback);
	}

	void SignIn(HSPLoginType type, HSPLoginCB callback)
	{
		loginType = type;
		lastLoginType = type;
		if (!mapped.TryGetValue(type, out memberNo))
			memberNo = LocalMemberNo(type);
		Answer(callback, new HSPResult());
		foreach (HSPAfterLoginListener listener in afterLoginListeners.ToArray())
			listener.OnAfterLogin();
	}

	static void Answer(HSPLoginCB callback, HSPResult result)
	{
		if (callback != null)
			callback.OnLogin(result, result.IsSuccess());
	}

	/// <summary>The member number of one provider, kept in the data folder (Application.persistentDataPath): made new for a new folder.</summary>
	static long LocalMemberNo(HSPLoginType type)
	{
		string file = Path.Combine(UnityEngine.Application.persistentDataPath, "HSPMember_" + type + ".txt");
		long no;
		if (File.Exists(file) && long.TryParse(File.ReadAllText(file), out no))
			return no;
		no = Random.Shared.NextInt64(100000000L, 1000000000L);
		File.WriteAllText(file, no.ToString());
		return no;
	}

	public void Logout(HSPLogoutCB callback)
	{
		bool wasLoggedIn = loginType != HSPLoginType.NONE;
		loginType = HSPLoginType.NONE;
		memberNo = 0;
		if (callback != null)
			callback.OnLogout(wasLoggedIn ? new HSPResult() : new HSPResult(NotLoggedInCode, "not logged in"));
	}

	public void AddAfterLoginListener(HSPAfterLoginListener listener)
	{
		if (listener != null && !afterLoginListeners.Contains(listener))
			afterLoginListeners.Add(listener);
	}

	public void RemoveAfterLoginListener(HSPAfterLoginListener listener)
	{
		afterLoginListeners.Remove(listener);
	}

	/// <summary>Ties the signed-in account to another provider: the member number stays, the login type becomes that provider.</summary>
	public void RequestMappingToAccount(HSPMappingType type, bool useRemapping, HSPReMappingAndMemberNoCB callback)
	{
		if (loginType == HSPLoginType.NONE)
		{
			if (callback != null)
				callback.OnIdpIDMap(new HSPResult(NotLoggedInCode, "not logged in"), 0);
			return;
		}
		long previous = memberNo;
		HSPLoginType target = type == HSPMappingType.HSPMappingTypeSignup ? HSPLoginType.GOOGLE : HSPLoginType.FACEBOOK;
		mapped[target] = memberNo;
		loginType = target;
		lastLoginType = target;
		if (callback != null)
			callback.OnIdpIDMap(new HSPResult(), previous);
	}

	public HSPLoginType GetLoginType()
	{
		return loginType;
	}

	public long GetMemberNo()
	{
		return memberNo;
	}

	/// <summary>The sign-in ticket the game hands to its server: made locally from the member number.</summary>
	public string GetTicket()
	{
		return loginType == HSPLoginType.NONE ? string.Empty : "local-" + memberNo;
	}

	public string GetGameID()
	{
		return "local";
	}

	public string GetGameVersion()
	{
		return "1";
	}

	public HSPServiceProperties GetServiceProperties()
	{
		return serviceProperties;
	}
}

/// <summary>The answer of an SDK call; the game disposes it after reading.</summary>
public class HSPResult : IDisposable
{
	readonly int code;
	readonly string detail;

	public HSPResult() : this(0, string.Empty)
	{
	}

	public HSPResult(int code, string detail)
	{
		this.code = code;
		this.detail = detail;
	}

	public bool IsSuccess()
	{
		return code == 0;
	}

	public int GetCode()
	{
		return code;
	}

	public void Dispose()
	{
	}
}

public interface HSPLoginCB
{
	void OnLogin(HSPResult result, bool isPlayable);
}

public interface HSPLogoutCB
{
	void OnLogout(HSPResult result);
}

public interface HSPReMappingAndMemberNoCB
{
	void OnIdpIDMap(HSPResult result, long preMemberNo);
}

/// <summary>The platform's server addresses; there are none on this machine.</summary>
public class HSPServiceProperties
{
	public enum HSPServerName
	{
		HSPServerNameBI = 0,
	}

	/// <summary>No address is known, so the game keeps the server it was pointed at.</summary>
	public string GetServerAddress(HSPServerName name)
	{
		return null;
	}
}
