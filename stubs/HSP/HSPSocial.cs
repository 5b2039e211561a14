// Stand-in for the HSP platform SDK (HSPSocial): identity-provider ids and the friend list of the signed-in account.
using System.Collections.Generic;

public class HSPSocial
{
	public enum GlobalIdp
	{
	}

	public interface HSPQueryIdpIdsCB
	{
		void onOauthIDsReceive(Dictionary<long, string> oauthIDMap, HSPResult result);
	}

	public interface HSPLoadFriendsCB
	{
		void onCompletion(List<SocialFriendProfile> friendList, HSPResult result);
	}

	/// <summary>Answers each member number with its provider id: the signed-in account's own for it, empty for a guest.</summary>
	public static void QueryIdpIds(List<long> memberNos, HSPQueryIdpIdsCB callback)
	{
		HSPCore core = HSPCore.GetInstance();
		if (core == null || !HSPCore.IsLoggedIn)
		{
			callback.onOauthIDsReceive(new Dictionary<long, string>(), new HSPResult(HSPCore.NotLoggedInCode, "not logged in"));
			return;
		}
		Dictionary<long, string> ids = new Dictionary<long, string>();
		foreach (long memberNo in memberNos)
		{
			if (memberNo == core.GetMemberNo())
				ids[memberNo] = core.GetLoginType() == HSPCore.HSPLoginType.GUEST ? string.Empty : core.GetLoginType() + "-" + memberNo;
		}
		callback.onOauthIDsReceive(ids, new HSPResult());
	}

	/// <summary>The account has no friends on any provider here.</summary>
	public static void LoadFriends(GlobalIdp idp, int start, int count, HSPLoadFriendsCB callback)
	{
		if (!HSPCore.IsLoggedIn)
		{
			callback.onCompletion(new List<SocialFriendProfile>(), new HSPResult(HSPCore.NotLoggedInCode, "not logged in"));
			return;
		}
		callback.onCompletion(new List<SocialFriendProfile>(), new HSPResult());
	}
}

public class SocialFriendProfile
{
	readonly string socialId;

	public SocialFriendProfile(string socialId)
	{
		this.socialId = socialId;
	}

	public string GetSocialId()
	{
		return socialId;
	}
}
