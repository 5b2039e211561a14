/*
 * Makes a particle effect copy a target's position and rotation every frame. It destroys itself
 * once the system's duration plus its start lifetime has passed since Awake.
 */
using UnityEngine;

public class BattleMapFinishEffect : MonoBehaviour {

    GameObject target;
    private float destroyTime;
    void Awake() {
        destroyTime = Time.time + this.GetComponent<ParticleSystem>().duration + 
            this.GetComponent<ParticleSystem>().startLifetime;
    }
    public void SetTarget(GameObject _target) {
        target = _target;
    }
    void Update() {
        if (destroyTime < Time.time) {
            GameObject.Destroy(gameObject);
            return;
        }
        // With no target set, the effect stays where it last was until its time runs out.
        if (target == null) {
            return;
        }
        transform.position = target.transform.position;
        transform.rotation = target.transform.rotation;
    }
}
