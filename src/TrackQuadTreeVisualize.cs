/*
 * Draws editor gizmos for the quad tree held by the Track component on the same object. Each
 * enabled layer reads the tree directly: node bounds coloured by depth, the line and quad objects
 * stored in each node, and the recorded failed and successful tests. Rectangles lie in the world
 * XZ plane at a shared height, which rises by 0.5 after some layers so those layers sit above the
 * earlier ones. Nothing is cached, so the tree is read again on every gizmo redraw.
 */
using UnityEngine;
using System.Collections.Generic;
using Brivavel;
using QuadTree;

[ExecuteInEditMode]
public class TrackQuadTreeVisualize : MonoBehaviour
{
	public bool bShowQuadTreeHierachy;	
	public bool bShowNodeBound;
	public bool bShowQuadTreeNode = true;
	public bool bShowFailedAttempt = true;
	public bool bShowSuccess = true;

	/// <summary>
	/// Indexed by node level modulo the array length, so level 13 wraps back to white.
	/// </summary>
	private Color[] levelColors = new Color[]{Color.white,Color.yellow,Color.red,Color.gray,Color.green,Color.blue,new Color(1,0.647058845f,0.0f),new Color(0.6f,0.0f,0.6f),
		Color.yellow,Color.red,Color.gray,Color.green,Color.blue};

	void OnDrawGizmos()
	{
		Track track = GetComponent<Track>();
		// Nothing is drawn until the object has a Track whose quadTree exists.
		if (track == null || track.quadTree == null)
		{
			return;
		}

		// Height for every flattened rectangle. It rises after the hierarchy, failed and success
		// layers but not after the node-object layer, so node objects share a height with the
		// failed records drawn next.
		float HIEGHT = 1.0f;		

		if (bShowQuadTreeHierachy)
		{
			List<QuadNode> nodes = track.quadTree.GetAllNodes();
			foreach (QuadNode node in nodes)
			{
				Rect bound = node.Bounds;
				Gizmos.color = levelColors[node.Level % levelColors.Length];
				// Rect x maps to world x and Rect y maps to world z.
				Gizmos.DrawLine(new Vector3(bound.xMin, HIEGHT, bound.yMin), new Vector3(bound.xMax, HIEGHT, bound.yMin));
				Gizmos.DrawLine(new Vector3(bound.xMax, HIEGHT, bound.yMin), new Vector3(bound.xMax, HIEGHT, bound.yMax));
				Gizmos.DrawLine(new Vector3(bound.xMax, HIEGHT, bound.yMax), new Vector3(bound.xMin, HIEGHT, bound.yMax));
				Gizmos.DrawLine(new Vector3(bound.xMin, HIEGHT, bound.yMax), new Vector3(bound.xMin, HIEGHT, bound.yMin));
			}
			HIEGHT += 0.5f;
		}

		if (bShowQuadTreeNode)
		{
			List<QuadNode> nodes = track.quadTree.GetAllNodes();
			foreach (QuadNode node in nodes)
			{
				foreach (IQuadObject o in node.quadObjects)
				{
					TrackLineQTNode line = o as TrackLineQTNode;
					if (line != null)
					{
						Gizmos.color = levelColors[node.Level%levelColors.Length];
						// The segment is drawn with its own 3D endpoints, while its white bounding
						// rectangle is flattened to the current height.
						Gizmos.DrawLine(line.point0, line.point1);

						Gizmos.color = Color.white;
						Rect bound = line.Bounds;
						Gizmos.DrawLine(new Vector3(bound.xMin, HIEGHT, bound.yMin), new Vector3(bound.xMax, HIEGHT, bound.yMin));
						Gizmos.DrawLine(new Vector3(bound.xMax, HIEGHT, bound.yMin), new Vector3(bound.xMax, HIEGHT, bound.yMax));
						Gizmos.DrawLine(new Vector3(bound.xMax, HIEGHT, bound.yMax), new Vector3(bound.xMin, HIEGHT, bound.yMax));
						Gizmos.DrawLine(new Vector3(bound.xMin, HIEGHT, bound.yMax), new Vector3(bound.xMin, HIEGHT, bound.yMin));
					}

					TrackQuadQTNode quad = o as TrackQuadQTNode;
					if (quad != null)
					{
						// Quad points keep their own y and are lifted by the current height
						// instead of being flattened.
						Vector3 offset = new Vector3(0, HIEGHT, 0);
						Gizmos.color = Color.yellow;
						if (bShowNodeBound)
						{
							Rect bound = quad.Bounds;
							Gizmos.DrawLine(new Vector3(bound.xMin, HIEGHT, bound.yMin), new Vector3(bound.xMax, HIEGHT, bound.yMin));
							Gizmos.DrawLine(new Vector3(bound.xMax, HIEGHT, bound.yMin), new Vector3(bound.xMax, HIEGHT, bound.yMax));
							Gizmos.DrawLine(new Vector3(bound.xMax, HIEGHT, bound.yMax), new Vector3(bound.xMin, HIEGHT, bound.yMax));
							Gizmos.DrawLine(new Vector3(bound.xMin, HIEGHT, bound.yMax), new Vector3(bound.xMin, HIEGHT, bound.yMin));
						}
						else
						{
							// Edges 0-1, 1-3, 3-2 and 2-0 form the outline. This treats 0-1 and
							// 2-3 as opposite sides rather than listing the points around the
							// perimeter.
							Gizmos.DrawLine(quad.points[0] + offset, quad.points[1] + offset);
							Gizmos.DrawLine(quad.points[1] + offset, quad.points[3] + offset);
							Gizmos.DrawLine(quad.points[2] + offset, quad.points[3] + offset);
							Gizmos.DrawLine(quad.points[0] + offset, quad.points[2] + offset);
						}
					}
				}
			}
		}
		
		if (bShowFailedAttempt)
		{
			foreach (TestRecord test in track.quadTree.failedRecords)
			{
				// Records that carry quadPoints get a different magenta shade from records without
				// them.
				if (test.quadPoints != null)
				{
					Gizmos.color = new Color(1, 0, 0.5f);
				}
				else
				{
					Gizmos.color = new Color(1, 0, 1);
				}
				
				
				// Only x and z of the four points are used, joined in order 0-1-2-3 and back to 0.
				Gizmos.DrawLine(new Vector3(test.points[0].x, HIEGHT, test.points[0].z), new Vector3(test.points[1].x, HIEGHT, test.points[1].z));
				Gizmos.DrawLine(new Vector3(test.points[1].x, HIEGHT, test.points[1].z), new Vector3(test.points[2].x, HIEGHT, test.points[2].z));
				Gizmos.DrawLine(new Vector3(test.points[2].x, HIEGHT, test.points[2].z), new Vector3(test.points[3].x, HIEGHT, test.points[3].z));
				Gizmos.DrawLine(new Vector3(test.points[3].x, HIEGHT, test.points[3].z), new Vector3(test.points[0].x, HIEGHT, test.points[0].z));
			}
			HIEGHT += 0.5f;
		}

		if (bShowSuccess)
		{
			foreach (TestRecord test in track.quadTree.successRecords)
			{
				Gizmos.color = Color.green;
				Gizmos.DrawLine(new Vector3(test.points[0].x, HIEGHT, test.points[0].z), new Vector3(test.points[1].x, HIEGHT, test.points[1].z));
				Gizmos.DrawLine(new Vector3(test.points[1].x, HIEGHT, test.points[1].z), new Vector3(test.points[2].x, HIEGHT, test.points[2].z));
				Gizmos.DrawLine(new Vector3(test.points[2].x, HIEGHT, test.points[2].z), new Vector3(test.points[3].x, HIEGHT, test.points[3].z));
				Gizmos.DrawLine(new Vector3(test.points[3].x, HIEGHT, test.points[3].z), new Vector3(test.points[0].x, HIEGHT, test.points[0].z));
			}
			HIEGHT += 0.5f;
		}
	}
}
