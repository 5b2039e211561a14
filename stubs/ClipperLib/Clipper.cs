// Stand-in for the rest of Clipper 6 (ClipperLib) beside src/ClipperLib: the types and members the game calls, handing the clipping to the served Clipper2 package.
using System.Collections.Generic;
using System.Reflection;
using Clipper2Lib;

namespace ClipperLib
{
	public struct IntPoint
	{
		public long X;
		public long Y;

		public IntPoint(long x, long y)
		{
			X = x;
			Y = y;
		}
	}

	/// <summary>An edge of the sweep; src only names it in its own intersection records.</summary>
	public class TEdge
	{
	}

	public enum PolyType { ptSubject, ptClip }

	public enum ClipType { ctIntersection, ctUnion, ctDifference }

	public enum PolyFillType { pftEvenOdd, pftPositive }

	/// <summary>One contour of a clipping result with the contours nested in it; the tree itself (PolyTree) is the root.</summary>
	public class PolyNode
	{
		protected internal List<PolyNode> m_Childs = new List<PolyNode>();
		internal PolyNode m_Parent;
		internal List<IntPoint> m_polygon = new List<IntPoint>();

		public List<IntPoint> Contour { get { return m_polygon; } }
		public List<PolyNode> Childs { get { return m_Childs; } }
		public int ChildCount { get { return m_Childs.Count; } }

		/// <summary>Children of the root are outer contours, their children holes, and so on alternating.</summary>
		public bool IsHole
		{
			get
			{
				int depth = 0;
				for (PolyNode p = m_Parent; p != null; p = p.m_Parent)
					depth++;
				return depth > 0 && depth % 2 == 0;
			}
		}
	}

	public class Clipper
	{
		readonly Paths64 subjects = new Paths64();
		readonly Paths64 openSubjects = new Paths64();
		readonly Paths64 clips = new Paths64();

		public Clipper()
		{
		}

		/// <summary>The option bits the callers pass have no counterpart in Clipper2 and are only accepted.</summary>
		public Clipper(int initOptions)
		{
		}

		/// <summary>True when the polygon winds so that its signed area is not negative.</summary>
		public static bool Orientation(List<IntPoint> poly)
		{
			return Clipper2Lib.Clipper.IsPositive(ToPath(poly));
		}

		public bool AddPath(List<IntPoint> pg, PolyType polyType, bool closed)
		{
			if (pg == null || pg.Count < (closed ? 3 : 2))
				return false;
			Path64 path = ToPath(pg);
			if (polyType == PolyType.ptClip)
				clips.Add(path);
			else if (closed)
				subjects.Add(path);
			else
				openSubjects.Add(path);
			return true;
		}

		public bool AddPaths(List<List<IntPoint>> ppg, PolyType polyType, bool closed)
		{
			bool added = false;
			foreach (List<IntPoint> pg in ppg)
				added |= AddPath(pg, polyType, closed);
			return added;
		}

		public bool Execute(ClipType clipType, List<List<IntPoint>> solution)
		{
			return Execute(clipType, solution, PolyFillType.pftEvenOdd, PolyFillType.pftEvenOdd);
		}

		/// <summary>Clipper2 takes one fill rule for both sets: the subject's is used.</summary>
		public bool Execute(ClipType clipType, List<List<IntPoint>> solution, PolyFillType subjFillType, PolyFillType clipFillType)
		{
			Paths64 closed = new Paths64();
			bool ok = NewClipper().Execute(ToClipType(clipType), ToFillRule(subjFillType), closed);
			solution.Clear();
			if (!ok)
				return false;
			foreach (Path64 path in closed)
				solution.Add(ToList(path));
			return true;
		}

		public bool Execute(ClipType clipType, PolyNode polytree)
		{
			return Execute(clipType, polytree, PolyFillType.pftEvenOdd, PolyFillType.pftEvenOdd);
		}

		/// <summary>Fills the tree (a PolyTree) with the nested result contours.</summary>
		public bool Execute(ClipType clipType, PolyNode polytree, PolyFillType subjFillType, PolyFillType clipFillType)
		{
			PolyTree64 tree = new PolyTree64();
			Paths64 open = new Paths64();
			bool ok = NewClipper().Execute(ToClipType(clipType), ToFillRule(subjFillType), tree, open);
			List<PolyNode> all = new List<PolyNode>();
			polytree.m_Childs.Clear();
			if (ok)
				Fill(polytree, tree, all);
			// The tree keeps every node in its own list too (PolyTree.Total reads it).
			FieldInfo allPolys = polytree.GetType().GetField("m_AllPolys", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			List<PolyNode> list = allPolys == null ? null : allPolys.GetValue(polytree) as List<PolyNode>;
			if (list != null)
			{
				list.Clear();
				list.AddRange(all);
			}
			return ok;
		}

		Clipper64 NewClipper()
		{
			Clipper64 c = new Clipper64();
			c.AddSubject(subjects);
			c.AddOpenSubject(openSubjects);
			c.AddClip(clips);
			return c;
		}

		static void Fill(PolyNode node, PolyPath64 path, List<PolyNode> all)
		{
			for (int i = 0; i < path.Count; i++)
			{
				PolyPath64 childPath = path.Child(i);
				PolyNode child = new PolyNode();
				child.m_Parent = node;
				if (childPath.Polygon != null)
					child.m_polygon = ToList(childPath.Polygon);
				node.m_Childs.Add(child);
				all.Add(child);
				Fill(child, childPath, all);
			}
		}

		static Path64 ToPath(List<IntPoint> pg)
		{
			Path64 path = new Path64(pg.Count);
			foreach (IntPoint p in pg)
				path.Add(new Point64(p.X, p.Y));
			return path;
		}

		static List<IntPoint> ToList(Path64 path)
		{
			List<IntPoint> pg = new List<IntPoint>(path.Count);
			foreach (Point64 p in path)
				pg.Add(new IntPoint(p.X, p.Y));
			return pg;
		}

		static Clipper2Lib.ClipType ToClipType(ClipType clipType)
		{
			switch (clipType)
			{
				case ClipType.ctIntersection: return Clipper2Lib.ClipType.Intersection;
				case ClipType.ctUnion: return Clipper2Lib.ClipType.Union;
				default: return Clipper2Lib.ClipType.Difference;
			}
		}

		static FillRule ToFillRule(PolyFillType fillType)
		{
			return fillType == PolyFillType.pftPositive ? FillRule.Positive : FillRule.EvenOdd;
		}
	}
}
