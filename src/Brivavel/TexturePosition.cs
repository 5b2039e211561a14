/*
 * Pairs a list of textures with a Rect position, both serialized through private fields.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Brivavel{
    public struct TexturePosition{
        [SerializeField]
        private List<Texture2D> _textures;

        [SerializeField]
        private Rect _position;

        public IList<Texture2D> textures{
            get { return _textures; }
            // The setter casts, so only a List<Texture2D> or null is accepted; any other IList
            // implementation throws InvalidCastException.
            set { _textures = (List<Texture2D>)value; }
        }

        public Rect position{
            get { return _position; }
            set { _position = value; }
        }
    }
}
