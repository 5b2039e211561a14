namespace Brivavel
{
	/// <summary>
	/// How a placed decoration is turned: towards the road, at random, or against the driving
	/// direction so it faces the oncoming player.
	/// </summary>
	public enum TrackDecoRotationType
	{
		FaceMiddle,
		FaceRandom,
		FacePlayer,
	}
}
