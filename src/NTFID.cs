/// <summary>Notifications a screen asks NotifyListener for.</summary>
public enum NTFID
{
	/// <summary>After a gacha, the spot sales held back show.</summary>
	NUID_GACHA = NOTIFY_TYPE.SPOTSALE,
}
