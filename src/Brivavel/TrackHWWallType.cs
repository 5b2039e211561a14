namespace Brivavel
{
	/// <summary>
	/// Wall kinds of the wall builder. The builder's material and height tables are indexed by the
	/// value minus one, so the order after NoWall follows those tables.
	/// </summary>
	public enum TrackHWWallType
	{
		NoWall = 0,
		Type0,
		Type1,
		Type2,
		Type3,
		Type4,
		Type5,
		Type6,
		TypeCA,
		TypeCircuit,
		Type0_N,
		Type1_N,
		Type2_N,
		Type3_N,

		// The circuit's two tower layouts are both built as the circuit fence.
		RepeatTowerIndex = TypeCircuit,
		RepeatTowerIndex2 = TypeCircuit,
	}
}
