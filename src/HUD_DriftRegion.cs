/*
 * Draws a drift zone on a track progress bar and shows the grade markers for the actions taken at
 * its start and end.
 */
using UnityEngine;

public class HUD_DriftRegion : MonoBehaviour {
	
	public UISprite						regionSprite;
	
	public UISprite						start;
	public UISprite						end;
	
	public UISprite						startResult;
	public UISprite						endResult;
	
	
	
	/// <summary>
	/// Indexed by GRADE_TYPE cast to int, so the enum order must match this array; index 0 is
	/// "none".
	/// </summary>
	private string[]					gradeResultSpriteName = new string[]
	{
		"none",
		"marker_miss",
		"marker_bad",
		"marker_good",
		"marker_great",
		"marker_crazy",
	};	
	
	
	
	#region PUBLIC: -------------------------------------------
	/// <summary>
	/// Maps track distances to UI units. With start 200, end 400, total 1000 and uiLength 500, the
	/// region sits at x 100 with width 100, and the end marker sits at x 200.
	/// </summary>
	public void Make( float _start, float _end, float trackTotalLength, float uiLength )
	{
		transform.localPosition = Vector3.zero;
		
		regionSprite.transform.localPosition = new Vector3( uiLength * ( _start / trackTotalLength ), -1.5f, 0f );
		regionSprite.width = ( int ) ( uiLength * ( ( _end - _start ) / trackTotalLength ) );
		
		start.transform.localPosition = new Vector3( uiLength * ( _start / trackTotalLength ), -1.0f, 0f );
		end.transform.localPosition = new Vector3( uiLength * ( _end / trackTotalLength ), -1.0f, 0f );
	}
	
	
	
	public void SetResult( GRADE_TYPE grade, bool isStartAction )
	{
		var resultSprite = isStartAction ? startResult : endResult;
		
		// Starts at zero scale so the tweener can grow the marker into view.
		resultSprite.transform.localScale = Vector3.zero;
		resultSprite.spriteName = gradeResultSpriteName[ ( int )grade ];
		resultSprite.GetComponent<UITweener>().PlayForward();
		resultSprite.enabled = true;
	}
	#endregion
}
