/*
 * Declares an empty subscene that adds nothing to the SubScene base.
 */
using UnityEngine;

public class SSNitroMake : SubScene
{
}
