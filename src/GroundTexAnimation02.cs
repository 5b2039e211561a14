/*
 * Same ground animation as GroundTexAnimation, except that the colours run in reverse order, each
 * colour is also set as _TintColor, and the squash phase scales one axis to 0.5 instead of 0. The
 * three coroutines share isScaled, isHorizon and isScaleUp, so the offset coroutine reads the
 * scale phase that the squash coroutine writes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GroundTexAnimation02 : MonoBehaviour {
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
		
		colors.Add(new Color(1, 0, 195/255f));		
		colors.Add(new Color(167/255f, 0, 1));
		colors.Add(new Color(0, 0, 1));
		colors.Add(new Color(0, 234/255f, 1));	
		colors.Add(new Color(0, 1, 0));
		colors.Add(new Color(1, 248/255f, 0));
		colors.Add(new Color(1, 0, 0));
		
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
			// Sets the same colour on _TintColor as well, for shaders that read that property
			// instead of the main colour.
			renderer.material.SetColor("_TintColor", colors[currentColorIndex]);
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
				// The offset is 0 only when the texture is not squashed and isScaleUp is 1, and
				// 0.5 otherwise, on the axis that isHorizon chooses.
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
				// For 0.2 s one axis tiles 10 times and the other 0.5 times; then the 10x10 tiling
				// returns for one second and the axes swap.
				renderer.material.SetTextureScale("_MainTex", new Vector2(10, 0.5f));
			}
			else
			{
				renderer.material.SetTextureScale("_MainTex", new Vector2(0.5f, 10));
			}
			
			yield return new WaitForSeconds(0.2f);
			
			isScaled = false;	

			renderer.material.SetTextureScale("_MainTex", new Vector2(10, 10));
			isHorizon = !isHorizon;
			yield return new WaitForSeconds(1f);
		}
	}
}
