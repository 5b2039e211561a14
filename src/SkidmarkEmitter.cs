/*
 * Owns the Skidmark ribbons emitted from this transform, updating each one every frame and
 * removing any that have gone maxLifeTimeAfterFinished seconds without a new sample. NewTrail ends
 * the current ribbon and appends a new one. EndTrail runs a coroutine that calls PrepareFinish on
 * the newest ribbon, waits 0.4 s and then calls Finish. Start must run before any ribbon is
 * updated, because it initialises the Skidmark pools and the material.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SkidmarkEmitter : MonoBehaviour
{
    public Material material;

    /// <summary>
    /// New ribbons are appended, so Last is always the one still being drawn.
    /// </summary>
    private LinkedList<Skidmark> trails = new LinkedList<Skidmark>();
    public int roughness;
    public float skidWidth = 0.3f;
    public float decayTime = 1f;
    public float maxLifeTime = 4;
    public float maxLifeTimeAfterFinished = 2;
    public bool softSourceEnd;
    /// <summary>
    /// False when there are no ribbons or when the newest one has finished.
    /// </summary>
    public bool Active { get { return trails.Count == 0 ? false : !(trails.Last.Value.Finished); } }
    private void Start()
    {
        Skidmark.StaticInit();
        if (material == null)
        {
            material = ResourceManager.Instance.Load("Effect/skidmark", null) as Material;
        }
        // Changes the shared material object, so every user of it gets render queue 2990.
        material.renderQueue = 2990;
    }

    private void Update()
    {
        if (trails.Count == 0)
        {
            return;
        }
        LinkedListNode<Skidmark> linkedListNode = trails.First;
        do
        {
            // Next is read before any removal, so removing the current node does not break the
            // walk.
            LinkedListNode<Skidmark> next = linkedListNode.Next;
            Skidmark value = linkedListNode.Value;
            value.Update();
            // While a ribbon is sampling, its timestamp keeps moving. For example, with the limit
            // at 2, a ribbon whose last sample came at fixed time 10.0 is removed on the first
            // frame at or after 12.0.
            if (Time.fixedTime - value.LastUpdatedTime >= maxLifeTimeAfterFinished)
            {
                value.Dead = true;
            }
            if (value.Dead)
            {
                trails.Remove(linkedListNode);
            }
            linkedListNode = next;
        }
        while (linkedListNode != null);
    }

    public void NewTrail(float tireWidth)
    {
        EndTrail();
        // The new width is also stored in skidWidth.
        skidWidth = tireWidth;
        trails.AddLast(new Skidmark(this.transform, material, decayTime, roughness, this.softSourceEnd, skidWidth));
    }
    public void EndTrail()
    {
        // With no unfinished ribbon, no coroutine is started.
        if (false == Active)
            return;
        StartCoroutine(IEndTrail());
    }

    IEnumerator IEndTrail()
    {
        // The ribbon is captured before the wait, so a NewTrail during the 0.4 s still finishes
        // this ribbon and not the new one.
        Skidmark trail = trails.Last != null ? trails.Last.Value : null;
        if (trail != null)
            trail.PrepareFinish();
        yield return new WaitForSeconds(0.4f);
        if (trail != null)
            trail.Finish();
    }
}
