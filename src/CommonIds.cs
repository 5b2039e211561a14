/// <summary>
/// Mirrors the value of BattleMap.Epilogue as a member of a nested enum.
/// </summary>
public static class CommonIds
{
	public enum BattleMap
	{
		Epilogue = global::BattleMap.Epilogue,
	}
}
