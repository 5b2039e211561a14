/*
 * Data types for a polygon clipper: a PolyTree root that keeps every node in m_AllPolys alongside
 * its direct children, intersection records pairing two edges at a point, Y-keyed linked lists for
 * local minima and scanbeams, output points doubly linked through Next and Prev, and joins pairing
 * two output points with an offset point.
 */
using System;
using System.Collections.Generic;
using System.Text;//for export string
using System.IO;//for StringReader

using long64 = System.Int64;
using UInt64 = System.UInt64;  //a2j mod: preserve unsigned 64bit math

namespace ClipperLib
{

	public class PolyTree : PolyNode
	{
		internal List<PolyNode> m_AllPolys = new List<PolyNode>();

		public PolyTree()
		{
		}
		~PolyTree()
		{
			Clear();
		}
		public void Clear()
		{
			for (int i = 0; i < m_AllPolys.Count; i++)
				m_AllPolys[i] = null;
			m_AllPolys.Clear();
			m_Childs.Clear();
		}

		public PolyNode GetFirst()
		{
			if (m_Childs.Count > 0)
				return m_Childs[0];
			else
				return null;
		}

		/// <summary>
		/// Counts every node in m_AllPolys, not just the top-level children GetFirst reads from.
		/// </summary>
		public int Total
		{
			get
			{
				return m_AllPolys.Count;
			}
		}
	}

	public class IntersectNode
	{
		internal TEdge Edge1, Edge2;
		internal IntPoint Pt;

		public IntersectNode()
		{
		}

	}

	class LocalMinima
	{
		internal long64 Y;
		internal TEdge LeftBound;
		internal TEdge RightBound;
		internal LocalMinima Next;

		public LocalMinima()
		{
		}
	}

	class Scanbeam
	{
		internal long64 Y;
		internal Scanbeam Next;

		public Scanbeam()
		{
		}
	}

	class OutPt
	{
		internal int Idx;
		internal IntPoint Pt;
		internal OutPt Next;
		internal OutPt Prev;

		public OutPt()
		{
		}
	}

	class Join
	{
		internal OutPt OutPt1;
		internal OutPt OutPt2;
		internal IntPoint OffPt;

		public Join()
		{
		}
	}
} //end ClipperLib namespace
