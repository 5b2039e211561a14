// Stand-in for the AdX ad-tracking plug-in (AdXTracking): app opens and events are reported to no tracking server here, so they are accepted and dropped.
public class AdXTracking
{
	public static void reportAppOpen(string appSignatureKey, string clientId, string appStoreId) { }
	public static void SendAdXEvent(string appSignatureKey, string clientId, string eventName, string data, string currency) { }
}
