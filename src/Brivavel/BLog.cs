namespace Brivavel
{
	/// <summary>
	/// The game's log, named in place of the engine's Debug by files that log nothing.
	/// </summary>
	public static class BLog
	{
	}
}
