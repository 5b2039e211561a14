/*
 * Switches every UITexture under this object, inactive ones included, to the normal or grayscale
 * unlit shader found by name, doing nothing when the requested type matches the current one.
 */
using UnityEngine;

public class UIShaderChange : MonoBehaviour {

	public enum SHADER_TYPE {
		NORMAL,
		GRAY_SCALE,
		END,
	}

	/// <summary>
	/// Starts as NORMAL, so a first ChangeShader(NORMAL) changes nothing.
	/// </summary>
	private SHADER_TYPE type;

	public void ChangeShader(SHADER_TYPE _type) {
		if(type != _type) {
			type = _type;
			Shader shader = null;
			switch(type) {
			case SHADER_TYPE.NORMAL:		shader = Shader.Find("Unlit/Transparent Colored"); break;
			case SHADER_TYPE.GRAY_SCALE:	shader = Shader.Find("Unlit/Transparent Colored GrayScale"); break;
			}
			UITexture[] uiTextureList = GetComponentsInChildren<UITexture>(true);
			foreach(UITexture uiTexture in uiTextureList) {
				uiTexture.shader = shader;
			}
		}
	}
}
