/*
 * Animates a ground material with three endless coroutines started on enable. One cycles through
 * seven colours every 0.4 s, one flips the texture offset every 0.2 s, and one briefly squashes
 * the texture scale on one axis and then switches that axis. The coroutines share isScaled,
 * isHorizon and isScaleUp, so the offset depends on the current scale phase.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GroundTexAnimation : MonoBehaviour {	
	Vector2 current = new Vector2();
	List<Color> colors;
	int currentColorIndex = 0;
	bool isScaled = false;
	bool isHorizon = false;
	int isScaleUp = 1;
	
	int cellCount = 1;

	void OnEnable()
	{
		colors = new List<Color>();
		
		colors.Add(new Color(1, 0, 0));
		colors.Add(new Color(1, 248/255f, 0));
		colors.Add(new Color(0, 1, 0));
		colors.Add(new Color(0, 234/255f, 1));
		colors.Add(new Color(0, 0, 1));
		colors.Add(new Color(167/255f, 0, 1));
		colors.Add(new Color(1, 0, 195/255f));
		
		StartCoroutine(ChangeColor());
		StartCoroutine(PlayClubGround());
		StartCoroutine(PlayClubGround2());
	}
	
	

	void Update()
	{
		
	}
	
	IEnumerator ChangeColor()
	{
		while(true)
		{
			renderer.material.color = colors[currentColorIndex];
			currentColorIndex++;
			
			if(currentColorIndex >= colors.Count)
				currentColorIndex = 0;
			
			yield return new WaitForSeconds(0.4f);
		}
	}
	
	IEnumerator PlayClubGround()
	{
		while(true)
		{
			if(isHorizon)
			{
				// The offset is 0 only while the texture is not squashed and isScaleUp is 1, and
				// 0.5 otherwise, along the axis that isHorizon picks.
				renderer.material.SetTextureOffset("_MainTex", new Vector2(0, isScaled == false && isScaleUp == 1 ? 0 : 0.5f));	
			}
			else
			{
				renderer.material.SetTextureOffset("_MainTex", new Vector2(isScaled == false && isScaleUp == 1 ? 0 : 0.5f, 0));
			}		
			
			yield return new WaitForSeconds(0.2f);
			isScaleUp *= -1;
		}
	}
	
	IEnumerator PlayClubGround2()
	{
		while(true)
		{
			isScaled = true;	
			
			if(isHorizon)
			{
				// A scale of 0 on one axis repeats a single texture line along it for 0.2 s; then
				// the 10x10 tiling returns for one second and the axis switches.
				renderer.material.SetTextureScale("_MainTex", new Vector2(10, 0));
			}
			else
			{
				renderer.material.SetTextureScale("_MainTex", new Vector2(0, 10));
			}
			
			yield return new WaitForSeconds(0.2f);
			
			isScaled = false;	

			renderer.material.SetTextureScale("_MainTex", new Vector2(10, 10));
			isHorizon = !isHorizon;
			yield return new WaitForSeconds(1f);
		}
	}		
}
