/*
 * Serializable pair of a shader property name and a boolean flag; the constructor and the get/set
 * properties store values exactly as given, without checks, so a null name is kept.
 */
using System;
using UnityEngine;

namespace Brivavel{
    [Serializable]
    public class ShaderProperties
    {
        [SerializeField]
        private bool _markAsNormal;

        [SerializeField]
        private string _propertyName;

        public ShaderProperties(bool normal, string name){
            _markAsNormal = normal;
            _propertyName = name;
        }

        public bool markAsNormal{
            get { return _markAsNormal; }
            set { _markAsNormal = value; }
        }

        public string propertyName{
            get { return _propertyName; }
            set { _propertyName = value; }
        }
    }
}
