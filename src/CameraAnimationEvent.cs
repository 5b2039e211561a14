/*
 * Reacts to named events fired during camera animation clips, choosing an action by the event
 * string's prefix. Depending on the prefix, it attaches the camera rig (this object's parent) to a
 * car bone or fixes it at the enemy car, chains the next clip, or drives the BOSS title letters.
 * LateUpdate starts the boss appearance once loading is done and can turn the camera toward the
 * enemy driver each frame.
 */
using UnityEngine;

public class CameraAnimationEvent : MonoBehaviour 
{
    /// <summary>
    /// Set once, so StartBossAppear runs a single time per component.
    /// </summary>
    private bool isBossStartDone;   //카메라 연출에 들어갈 보스 이펙트 재생 시작 시점 체크. 병렬령 안돼서 별도로 사용.
    /// <summary>
    /// True only after a "next_boss04" event. LateUpdate reads it to keep aiming at the driver.
    /// </summary>
    private bool isLookAtTarget;

    private void OnEndCameraAnimation()
    {
        // Passes the end of the clip up to the rig object.
        transform.parent.SendMessage("OnEndCameraAnimation");
    }

    /// <summary>
    /// 카메라 애니메이션 중간에 발생하는 이벤트(addEvent로 추가되어 호출됨)
    /// </summary>
    /// <param name="animationName"></param>
    public void OnEvent(string animationName)
    {
        if (animationName.StartsWith("enemy"))
        {
            // Takes the second '_' segment as a bone suffix. For example, "enemy_Body" looks for a
            // child whose name ends in "Body".
            string bone = animationName.Split(new char[] { '_' })[1];
            BattleManager manager = BattleManager.Instance;
            GameObject bodyRoot = Utility.FindChildObjectByName(manager.enemyCar.gameObject, bone, Utility.FIND_CHILD_OBJECT_OPTION.POSTFIX);

            // Moves the parent rig rather than this transform, so the clip's own local motion
            // plays relative to the bone. Zeroing the local pose snaps the rig onto the bone.
            transform.parent.parent = bodyRoot.transform;
            transform.parent.localPosition = Vector3.zero;
            transform.parent.localRotation = Quaternion.identity;
        }
        else if (animationName.StartsWith("player"))
        {
            string bone = animationName.Split(new char[] { '_' })[1];
            GameObject bodyRoot = Utility.FindChildObjectByName(BattleManager.Instance.playerCar.gameObject, bone, Utility.FIND_CHILD_OBJECT_OPTION.POSTFIX);

            transform.parent.parent = bodyRoot.transform;
            transform.parent.localPosition = Vector3.zero;
            transform.parent.localRotation = Quaternion.identity;
        }
        else if (animationName.StartsWith("fix"))
        {
            // Detaches the rig and copies the enemy car's pose once; afterwards it does not follow
            // the car.
            transform.parent.parent = null;
            transform.parent.position = BattleManager.Instance.enemyCar.transform.position;
            transform.parent.rotation = BattleManager.Instance.enemyCar.transform.rotation;
        }
        else if (animationName.StartsWith("next"))
        {
            string next = animationName.Split(new char[] { '_' })[1];
            if (next.Equals("boss04"))
            {
                isLookAtTarget = true;
            }
            else
            {
                isLookAtTarget = false;
            }

            // Chains clips: "next_boss04" plays "boss04" and switches on the look-at.
            BattleManager.Instance.followCamera.camAnimation.Play(next);
        }
        else if (animationName.StartsWith("end"))
        {
            BattleManager.Instance.followCamera.OnEndBossCamera();
            // A disabled behaviour gets no LateUpdate, so the boss start check and the driver
            // look-at stop.
            enabled = false;
        }        
        else if (animationName.StartsWith("ui"))
        {
            // Reads the single character at index 2, so "ui3" starts the entry tweens of letter 3.
            int index = int.Parse(animationName[2].ToString());
            FindObjectOfType<BossAppearUIEffect>().StartTween(index, true);
        }
        else if (animationName.StartsWith("boss_ui_end"))
        {
            BossAppearUIEffect bossAppearUI = FindObjectOfType<BossAppearUIEffect>();
            bossAppearUI.StartTween(0, false);
            bossAppearUI.StartTween(1, false);
            bossAppearUI.StartTween(2, false);
            bossAppearUI.StartTween(3, false);
        }
        else if (animationName.StartsWith("chase_effect"))
        {
            StartCoroutine(BattleManager.Instance.enemyCar.StartChaseEffect());
        }
    }

    private void LateUpdate()
    {
        if (isBossStartDone == false)
        {            
            // Waits until the manager exists and loading is done before starting the boss effect.
            if (BattleManager.Instance != null && BattleManager.Instance.loadingDone)
            {
                if (BattleManager.Instance.isBossRace || BattleManager.Instance.battleMode == BATTLE_MODE.CHASE)
                {
                    isBossStartDone = true;
                    BattleManager.Instance.enemyCar.StartBossAppear();
                }
            }
        }

        if (BattleManager.Instance != null && BattleManager.Instance.isBossRace)
        {
            if (BattleManager.Instance.loadingDone && isLookAtTarget)
            {
                // Tries both capitalizations of the child name.
                Transform driver = BattleManager.Instance.enemyCar.bodyObject.transform.FindChild("driver");
                if (driver == null)
                    driver = BattleManager.Instance.enemyCar.bodyObject.transform.FindChild("Driver");

                if (driver != null)
                {
                    // LateUpdate runs after this frame's animation is applied, so the look-at
                    // follows the clip's pose.
                    BattleManager.Instance.followCamera.SetCameraLookAt(driver.position);
                }
            }
        }
    }
}
