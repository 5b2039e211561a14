/*
 * Component that only holds a BattleCar reference and a right-side flag for other code to read.
 */
using UnityEngine;

public class HeadlightVisibleSender : MonoBehaviour
{
    public BattleCar myCar;
    public bool isRight;
}
