/*
 * Base component whose OnEnter and OnExit hooks do nothing unless overridden.
 */
using UnityEngine;

public abstract class SubType : MonoBehaviour
{
    public virtual void OnEnter()
    {
    }

    public virtual void OnExit()
    {
    }
}
