/*
 * Calls functionName on target through SendMessage after a delay. Starting and stopping the
 * coroutine by its string name lets CancelTrigger stop a pending SetTrigger.
 */
using UnityEngine;
using System.Collections;

public class VoiceManagerCallback : MonoBehaviour
{
	public GameObject target;
	public string functionName;
	
    // Use this for initialization
	void Start () {
	
	}
	
    // Update is called once per frame
	void Update () {
	
	}
	
	public void CancelTrigger()
	{
		StopCoroutine("TriggerDelayed");
	}
	
	public void SetTrigger(float time) {
		StartCoroutine("TriggerDelayed", time);
	}
	
	public IEnumerator TriggerDelayed(float time)
	{
		yield return new WaitForSeconds(time);
		// If the target was destroyed during the wait, nothing is sent.
		if (target) {
			target.SendMessage(functionName);
		}
	}
}
