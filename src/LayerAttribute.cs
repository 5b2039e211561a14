/*
 * An empty PropertyAttribute that carries no data and only marks fields.
 */
using UnityEngine;

public class LayerAttribute : PropertyAttribute
{
}
