/*
 * Holds an ordered list of control points and a priority value set at construction. Points are
 * appended one at a time, and callers read the endpoints and the unit direction of the first and
 * last segments.
 */
using UnityEngine;
using System.Collections.Generic;
namespace Brivavel
{
    public class TrackHWBridge
    {
        private enum BType
        {
            TRACK = 0x1,
            CURVE =2,
            STRAIGHT = 4,
        }
        
        
        public int priority;
        public List<Vector3> cptList = new List<Vector3>();
        
        public TrackHWBridge(int _priority)
        {
            priority = _priority;
                
        }
        
        public int count
        {
            get
            {
                return cptList.Count;
            }
        }
        
        public void AddPoint(Vector3 cpt)
        {
            cptList.Add(cpt);
                        
        }
        
        /// <summary>
        /// Indices out of range, including negative ones, return Vector3.one instead of throwing.
        /// </summary>
        public Vector3 GetPointofIndex(int i)
        {
            if(count > i &&  i>-1 ) {
                return cptList[i];
            }
            return Vector3.one;
        }
        
        public Vector3 StartPoint()
        {
            if(count > 0) return cptList[0];
            return Vector3.one;
        }
        
        public Vector3 GetHeadNodeDir()
        {
            return (GetPointofIndex(count-1) - GetPointofIndex(count-2)).normalized;
        }
        
        public Vector3 GetTailNodeDir()
        {
            return (GetPointofIndex(1) - GetPointofIndex(0)).normalized;
        }

        /// <summary>
        /// Requires at least one point, unlike StartPoint; on an empty list the index -1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public Vector3 EndPoint()
        {
            return cptList[cptList.Count-1];
        }
    }
}
