using UnityEngine;

/// <summary>
/// An immediate-mode drop-down list for the debug panels: a button showing the chosen entry over a
/// box of all entries.
/// </summary>
public class ComboBox
{
	private Rect rect;
	private GUIContent buttonContent;
	private GUIContent[] listContent;
	private string buttonStyle;
	private string boxStyle;
	private GUIStyle listStyle;
	private int selectedItemIndex = 0;

	public ComboBox(Rect rect, GUIContent buttonContent, GUIContent[] listContent, string buttonStyle, string boxStyle, GUIStyle listStyle)
	{
		this.rect = rect;
		this.buttonContent = buttonContent;
		this.listContent = listContent;
		this.buttonStyle = buttonStyle;
		this.boxStyle = boxStyle;
		this.listStyle = listStyle;
	}

	/// <summary>
	/// Setting it also puts that entry on the button.
	/// </summary>
	public int SelectedItemIndex
	{
		get { return selectedItemIndex; }
		set
		{
			selectedItemIndex = Mathf.Clamp(value, 0, listContent.Length - 1);
			buttonContent = listContent[selectedItemIndex];
		}
	}
}
