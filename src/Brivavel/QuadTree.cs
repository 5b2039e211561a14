using System;
using System.Collections.Generic;
using UnityEngine;

namespace Brivavel
{
	/// <summary>
	/// An object kept in a QuadTree; Bounds is its box on the ground, with Rect y holding world z.
	/// </summary>
	public interface IQuadObject
	{
		Rect Bounds { get; }
	}

	/// <summary>
	/// Region quad tree over the ground plane. The root grows to take in whatever is inserted, a
	/// node splits into quarters while they stay at least minLeafSize, and an object is kept in the
	/// deepest node that holds it whole. A leaf keeps up to maxObjectsPerLeaf objects before it
	/// splits, so 0 pushes every object as deep as it fits.
	/// </summary>
	public class QuadTree
	{
		private readonly Vector2 minLeafSize;
		private readonly int maxObjectsPerLeaf;
		private global::QuadTree.QuadNode root;

		public QuadTree(Vector2 minLeafSize, int maxObjectsPerLeaf)
		{
			this.minLeafSize = minLeafSize;
			this.maxObjectsPerLeaf = maxObjectsPerLeaf;
		}

		public void Insert(IQuadObject item)
		{
			Rect b = item.Bounds;
			if (!IsFinite(b.xMin) || !IsFinite(b.xMax) || !IsFinite(b.yMin) || !IsFinite(b.yMax))
			{
				throw new ArgumentException("quad tree object bounds are not finite");
			}
			if (root == null)
			{
				float w = Mathf.Max(minLeafSize.x, 0.001f);
				float h = Mathf.Max(minLeafSize.y, 0.001f);
				while (w < b.width) w *= 2f;
				while (h < b.height) h *= 2f;
				root = new global::QuadTree.QuadNode(null, new Rect(b.center.x - w * 0.5f, b.center.y - h * 0.5f, w, h));
			}
			while (!Holds(root.Bounds, b))
			{
				Grow(b);
			}

			global::QuadTree.QuadNode node = root;
			while (true)
			{
				if (node.Children == null)
				{
					if (node.Objects.Count < maxObjectsPerLeaf || !CanSplit(node))
					{
						node.Objects.Add(item);
						return;
					}
					Split(node);
				}
				global::QuadTree.QuadNode child = ChildHolding(node, b);
				if (child == null)
				{
					node.Objects.Add(item);
					return;
				}
				node = child;
			}
		}

		/// <summary>
		/// Every object whose bounds touch area; edges count, so flat boxes of straight lines are
		/// found too.
		/// </summary>
		public List<IQuadObject> Query(Rect area)
		{
			List<IQuadObject> result = new List<IQuadObject>();
			if (root != null)
			{
				Query(root, area, result);
			}
			return result;
		}

		/// <summary>
		/// All nodes, parents before their children.
		/// </summary>
		public List<global::QuadTree.QuadNode> GetAllNodes()
		{
			List<global::QuadTree.QuadNode> result = new List<global::QuadTree.QuadNode>();
			if (root != null)
			{
				Collect(root, result);
			}
			return result;
		}

		private void Query(global::QuadTree.QuadNode node, Rect area, List<IQuadObject> result)
		{
			if (!Touches(node.Bounds, area))
			{
				return;
			}
			for (int i = 0, n = node.Objects.Count; i < n; ++i)
			{
				if (Touches(node.Objects[i].Bounds, area))
				{
					result.Add(node.Objects[i]);
				}
			}
			if (node.Children != null)
			{
				for (int i = 0; i < 4; ++i)
				{
					Query(node.Children[i], area, result);
				}
			}
		}

		private void Collect(global::QuadTree.QuadNode node, List<global::QuadTree.QuadNode> result)
		{
			result.Add(node);
			if (node.Children != null)
			{
				for (int i = 0; i < 4; ++i)
				{
					Collect(node.Children[i], result);
				}
			}
		}

		/// <summary>
		/// Doubles the root towards the box, the old root becoming one quarter of the new one.
		/// </summary>
		private void Grow(Rect towards)
		{
			Rect old = root.Bounds;
			bool left = towards.center.x < old.center.x;
			bool down = towards.center.y < old.center.y;
			float x = left ? old.xMin - old.width : old.xMin;
			float y = down ? old.yMin - old.height : old.yMin;
			global::QuadTree.QuadNode newRoot = new global::QuadTree.QuadNode(null, new Rect(x, y, old.width * 2f, old.height * 2f));
			Split(newRoot);
			int slot = (left ? 1 : 0) + (down ? 2 : 0);
			newRoot.Children[slot] = root;
			root.Parent = newRoot;
			root = newRoot;
		}

		private bool CanSplit(global::QuadTree.QuadNode node)
		{
			return node.Bounds.width * 0.5f >= minLeafSize.x && node.Bounds.height * 0.5f >= minLeafSize.y;
		}

		/// <summary>
		/// Makes the four quarters (low x low y, high x low y, low x high y, high x high y) and
		/// moves down the objects that one quarter holds whole.
		/// </summary>
		private void Split(global::QuadTree.QuadNode node)
		{
			Rect r = node.Bounds;
			float hw = r.width * 0.5f;
			float hh = r.height * 0.5f;
			node.Children = new global::QuadTree.QuadNode[] {
				new global::QuadTree.QuadNode(node, new Rect(r.xMin, r.yMin, hw, hh)),
				new global::QuadTree.QuadNode(node, new Rect(r.xMin + hw, r.yMin, hw, hh)),
				new global::QuadTree.QuadNode(node, new Rect(r.xMin, r.yMin + hh, hw, hh)),
				new global::QuadTree.QuadNode(node, new Rect(r.xMin + hw, r.yMin + hh, hw, hh)),
			};
			List<IQuadObject> kept = new List<IQuadObject>();
			foreach (IQuadObject o in node.Objects)
			{
				global::QuadTree.QuadNode child = ChildHolding(node, o.Bounds);
				if (child != null)
				{
					child.Objects.Add(o);
				}
				else
				{
					kept.Add(o);
				}
			}
			node.Objects.Clear();
			node.Objects.AddRange(kept);
		}

		private static global::QuadTree.QuadNode ChildHolding(global::QuadTree.QuadNode node, Rect b)
		{
			for (int i = 0; i < 4; ++i)
			{
				if (Holds(node.Children[i].Bounds, b))
				{
					return node.Children[i];
				}
			}
			return null;
		}

		private static bool Holds(Rect outer, Rect inner)
		{
			return inner.xMin >= outer.xMin && inner.xMax <= outer.xMax && inner.yMin >= outer.yMin && inner.yMax <= outer.yMax;
		}

		private static bool Touches(Rect a, Rect b)
		{
			return a.xMin <= b.xMax && b.xMin <= a.xMax && a.yMin <= b.yMax && b.yMin <= a.yMax;
		}

		private static bool IsFinite(float f)
		{
			return !float.IsNaN(f) && !float.IsInfinity(f);
		}
	}
}

namespace QuadTree
{
	/// <summary>
	/// One square of a Brivavel.QuadTree: its bounds, its depth below the root, the objects it holds
	/// whole that no quarter does, and its four quarters once split.
	/// </summary>
	public class QuadNode
	{
		public Rect Bounds;
		public QuadNode Parent;
		public QuadNode[] Children;
		public List<Brivavel.IQuadObject> Objects = new List<Brivavel.IQuadObject>();

		public QuadNode(QuadNode parent, Rect bounds)
		{
			Parent = parent;
			Bounds = bounds;
		}

		public int Level
		{
			get { return Parent == null ? 0 : Parent.Level + 1; }
		}

		public List<Brivavel.IQuadObject> quadObjects
		{
			get { return Objects; }
		}
	}
}
