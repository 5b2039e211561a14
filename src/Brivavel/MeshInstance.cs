/*
 * Holds one mesh placement: a GameObject, a mesh, a submesh index and a transform matrix, each
 * behind a plain get/set property with no checks.
 */
using UnityEngine;

namespace Brivavel{
    /// <summary>
    /// As a struct, a copy read from a list or array must be written back for setter changes to
    /// persist.
    /// </summary>
    public struct MeshInstance{
        [SerializeField]
        private GameObject _GO;

        [SerializeField]
        private Mesh _mesh;

        [SerializeField]
        private int _subMeshIndex;

        [SerializeField]
        private Matrix4x4 _transform;

        public GameObject GO{
            get { return _GO; }
            set { _GO = value; }
        }

        public Mesh mesh{
            get { return _mesh; }
            set { _mesh = value; }
        }

        public int subMeshIndex{
            get { return _subMeshIndex; }
            set { _subMeshIndex = value; }
        }

        public Matrix4x4 transform{
            get { return _transform; }
            set { _transform = value; }
        }
    }
}
