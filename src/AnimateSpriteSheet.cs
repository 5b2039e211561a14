/*
 * Plays a sprite sheet by giving the renderer its own material, scaling the main texture down to
 * one cell, and moving the texture offset from cell to cell in a coroutine. Start sets the scale
 * and the first cell (row and col). OnEnable starts the coroutine that advances those two fields.
 * OnDestroy frees the per-object material.
 */
using UnityEngine;
using System.Collections;

// Divides up a sprite sheet texture into columns and rows and cycles through
//  them as the effect is played.

public class AnimateSpriteSheet : MonoBehaviour
{
	public float delay;
	
	private float startTime;
	private Material materialCopy;
	
	public int Columns = 4;
	public int Rows = 4;
	public float FramesPerSecond = 30.0f;
	public bool RunOnce = true;
	
	// The number of seconds this effect will be run.
	public float RunTimeInSeconds
	{
		// With the defaults of 4 columns, 4 rows and 30 fps, this is 16 / 30 ≈ 0.53 seconds. It
		// does not include the delay between loops.
		get { return (1.0f / FramesPerSecond) * (Columns * Rows); }
	}
	
	void Start()
	{
		// The copy keeps the offset changes off the shared material that other renderers use.
		materialCopy = new Material(renderer.material);
		renderer.material = materialCopy;
		
		Vector2 tilingValue = new Vector2(1.0f / Columns, 1.0f / Rows);
		renderer.material.SetTextureScale("_MainTex", tilingValue);
		
		// UV y grows upward, so row Rows-1 is the top row of the sheet. Frames therefore play left
		// to right and top to bottom.
		row = Rows - 1;
		col = 0;
		
		startTime = Time.time;
	}
	
	void OnEnable()
	{
		StartCoroutine("UpdateTiling");
	}
	
	void OnDestroy()
	{
		if (materialCopy != null)
		{
			Destroy(materialCopy);
			materialCopy = null;
		}
	}
	
	// Update the tiling offset based on the frames-per-second.
	private float accumDeltaT;
	private int row;
	private int col;
	IEnumerator UpdateTiling()
	{
		float recipFramesPerSecond = (1.0f / FramesPerSecond);
		while (true)
		{
			accumDeltaT += Time.deltaTime;
			// Turns the accumulated time into whole frames that are due. For example, 0.05 s at 30
			// fps gives 1 frame, and the remaining ≈0.0167 s stays in accumDeltaT for the next
			// pass.
			int addFrame = (int)(accumDeltaT*FramesPerSecond);
			if ( addFrame <= 0 ) {
				yield return new WaitForEndOfFrame();
			}
			col += addFrame;
			accumDeltaT -= addFrame*recipFramesPerSecond;
		
			if(col > Columns-1)
			{
		        // Wrapping a column moves down one row. After the bottom row the animation goes
		        // back to the top and waits delay seconds before drawing.
		        col = col-Columns;
		        row--;
		        if(row < 0)
		        {
		            row = Rows-1;
					yield return new WaitForSeconds(delay);
		        }
			}
			float x = col/(float)Columns;
			float y = row/(float)Rows;
		    
		    renderer.material.SetTextureOffset ("_MainTex", new Vector2(
				x,
				y));
			yield return new WaitForEndOfFrame();
		}
	}
}
