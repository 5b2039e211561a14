/*
 * Bundles a starting tab and an item ID into a sub-scene parameter, created through MakeParam.
 */
using UnityEngine;

public class SSFittingRoomParam : SubSceneParameter
{
	/// <summary>
	/// 최초 시작 시점 탭
	/// </summary>

	public SSFittingRoom.INFO_TYPE startTabType;
	public long selectGirlItemID;

	/// <summary>
	/// Copies both arguments into a new instance unchanged, without validating either value.
	/// </summary>
	public static SSFittingRoomParam MakeParam(SSFittingRoom.INFO_TYPE _startTabType, long _selectGirlItemID)
	{
		return new SSFittingRoomParam
			{
				startTabType = _startTabType
				, selectGirlItemID = _selectGirlItemID
			};
	}
}
