using UnityEngine;

/// <summary>
/// Marker on a track trigger object; the race reads the trigger positions along the track.
/// </summary>
public class BattleTrigger : MonoBehaviour
{
}
