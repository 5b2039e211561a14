/// <summary>
/// Loading tip groups, the n of the "LoadingTip_n" texts that CommonFunction.GetRandomLoadingTip
/// picks from: general tips, and the tips shown on the way into a race.
/// </summary>
public static class TIPTYPE
{
	public const int TYPE_GENERAL = 11;
	public const int TYPE_LEVEL = 13;
}
