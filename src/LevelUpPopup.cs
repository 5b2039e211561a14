/*
 * Level-up popup. It spawns an effect far off-screen, fills the level, oil and money labels, and
 * animates the bar from 151 to 302 wide over one second. The label shows level minus one first and
 * the new level one second after the bar finishes. Three seconds later the effect is destroyed,
 * the popup is closed and the upper camera is turned off. effectCount rises in Start and falls in
 * OnDestroy.
 */
using UnityEngine;
using System.Collections;

public class LevelUpPopup : Popup
{
	public UILabel levelLabel;
	public UILabel oilLabel;
	public UILabel moneyLabel;
	public UISprite bar;

	private int level;
	private LevelUpEffect levelUpEffect;
	private GameObject lvUpGameObject;
	private GameObject upperUICamera;

    // Use this for initialization
	IEnumerator Start()
	{
        GameData.Instance.effectCount++;
        upperUICamera = MainsceneUIManager.GetInstance().GetUpperUICamera();
        upperUICamera.SetActive(true);

		Object lvUp = ResourceManager.Instance.Load("Prefabs/Effect/lvup");
		lvUpGameObject = GameObject.Instantiate(lvUp, new Vector3(10000, 10000, 10000), Quaternion.identity) as GameObject; 
		levelUpEffect = lvUpGameObject.GetComponent<LevelUpEffect>();
        yield return StartCoroutine(levelUpEffect.SetData());

        SoundManager.Instance.PlaySfx("se_ui_levelup");
	}
	
	public void SetData(int level, int oil, int money)
	{
		this.level = level;
		levelLabel.text = "" + (level-1);
		oilLabel.text = "" + oil;
		moneyLabel.text = "" + money;
		StartCoroutine(BarAnimation(1f, 151f, 302f));
	}

	private IEnumerator BarAnimation(float duration, float start, float finish)
	{
		float startTime = RealTime.time;
		while(RealTime.time - startTime <= duration)
		{
			// Example: 0.5 seconds into the one-second animation, the bar is 226 wide.
			bar.width = (int)Mathf.Lerp(start, finish, (RealTime.time - startTime) / duration);
			yield return null;
		}
		bar.width = (int)finish;
		yield return new WaitForSeconds(1f);
		levelLabel.text = "" + level;
		yield return new WaitForSeconds(3f);
		Destroy(lvUpGameObject);
        Close();
        upperUICamera.SetActive(false);
	}

    /// <summary>
    /// Left empty, so the base Open behaviour does not run for this popup.
    /// </summary>
    public override void Open()
    {
    }

    private void OnDestroy()
    {
        GameData.Instance.effectCount--;
    }
}
