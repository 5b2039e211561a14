// Stand-in for the app performance-monitoring SDK (PerftestManager): there is no monitoring server here, so the start call is accepted and dropped.
public class PerftestManager
{
	public static void J(string appKey, string userId, string gameId, string gameVersion) { }
}
