/*
 * Drives two face animations: an eye clip that replays after a random pause, and a talk clip that
 * plays once per tap, click or Space press. Start caches both Animation components and launches
 * the eye loop. Update sends input to letsTalkOnce, whose isTalking flag drops presses that arrive
 * while the clip is still playing.
 */
using UnityEngine;
using System.Collections;

public class SecondGirlAnimator : MonoBehaviour {

 public GameObject mouseGO;
 private Animation talkAni;
 public GameObject eyeGO;
 private Animation eyeAni;
 private bool isTalking;

 void  Start()
 {
  talkAni = mouseGO.GetComponent< Animation >();
  eyeAni = eyeGO.GetComponent< Animation >();
  
  eyeAni.Play( "alpha_ani_eye" );
  // Started by name so that StopCoroutine("openEye") inside the loop can target it.
  StartCoroutine( "openEye" );
  isTalking = false;


 }
 System.Collections.IEnumerator openEye()
 {
  float aniLength = eyeAni.clip.length;
 
  yield return new WaitForSeconds( aniLength );
  eyeAni.Stop( "alpha_ani_eye" );
  
  int random = RandFuncs.RndRange( 5, 40);
  
  // Integer tenths become seconds; for example, 25 gives a 2.5 second pause before the eye clip
  // replays.
  yield return new WaitForSeconds(random/10.0f);
  
  eyeAni.Play( "alpha_ani_eye" );
  
  StopCoroutine( "openEye" );
  StartCoroutine( "openEye" );
 }
 System.Collections.IEnumerator letsTalk()
 {
  
  float aniLength = talkAni.clip.length;
 
  yield return new WaitForSeconds( aniLength );
  talkAni.Stop( "alpha_ani" );
  
  int random = RandFuncs.RndRange( 0, 40);
  
  yield return new WaitForSeconds(random/10.0f);
  
  talkAni.Play( "alpha_ani" );
  
  StopCoroutine( "letsTalk" );
  StartCoroutine( "letsTalk" );
 }
 System.Collections.IEnumerator letsTalkOnce()
 {
  // Already playing, so this yields once and exits, leaving the running playback untouched.
  if( isTalking == true)
  {
   yield return new WaitForSeconds(0.0f);
  }
  else
  {
   isTalking = true;
   talkAni.Play( "alpha_ani" );
   float aniLength = talkAni.clip.length;
  
   yield return new WaitForSeconds( aniLength );
   talkAni.Stop( "alpha_ani" );
   
   isTalking = false;
  }
 }

 // Update is called once per frame
 void Update () {
  for(int i=0;i<Input.touchCount;i++)
  {
   Touch touch = Input.GetTouch(i);
   if( touch.phase == TouchPhase.Began )
   {
    StartCoroutine(letsTalkOnce());
   }
  }
  if( Input.GetKeyDown( KeyCode.Space) || Input.GetMouseButtonDown(0) )
  {
   StartCoroutine(letsTalkOnce());
  }
 }
}
