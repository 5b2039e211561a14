/*
 * Keeps an inspector-assigned array of textures on a scene object.
 */
using UnityEngine;

public class EmbeddedAtlasTextureList : MonoBehaviour {

    public Texture[] textures;
}
