using UnityEngine;

public class ItemDescPopup : Popup
{
	[SerializeField]
	private UILabel descText;

    // Use this for initialization
    void Start()
    {
    }

	public void SetData(string _descText, Transform _transform)
	{
		// The passed transform is not used.
		descText.text = _descText;

	}
	

    // Update is called once per frame
    void Update()
    {
	}


    //클릭 또는 터치 끝나면 불리는 함수
	private void OnClickCancel()
    {
        Close();
    }
}
