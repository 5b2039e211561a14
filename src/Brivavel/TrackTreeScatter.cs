/*
 * Places trees from four fixed prefab paths into distance-map cells, using the same distance
 * window as the building scatter: past StartZoneDistance and at least 60 short of GoalDistance.
 * Each cell gets one attempt, at a random point in a 10 m square around its centre. An attempt is
 * dropped if a test square overlaps anything already in the shared quadtree; otherwise a smaller
 * footprint is reserved and the tree is instantiated and parented under the track node for that
 * cell's distance. Because the quadtree is shared, the order in which tree and building scatterers
 * run changes what ends up placed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Brivavel
{
public class TrackTreeScatter {
	protected TrackData trackData;
	protected TrackThemeBase trackTheme;
	protected TrackQuadTree quadtree;
	protected TrackDistanceMap distanceMap;
	protected ITrackNodeAccess nodeAccess;
	
	/// <summary>
	/// Reserved half-width is 4.5, giving a 9 m footprint, while the test uses 8.5, giving a 17 m
	/// square, so other objects are kept clear beyond the tree's own footprint.
	/// </summary>
	private float treeRadius = 4.5f;
	private float treeTestRadius = 8.5f;
	
	public TrackTreeScatter(TrackData data,
	                           TrackThemeBase theme,
	                           ITrackNodeAccess na, 
	                           TrackQuadTree quadtree,
	                           TrackDistanceMap dm
	                           )
	{
		trackData = data;
		trackTheme = theme;
		this.nodeAccess = na;
		this.quadtree = quadtree;
		distanceMap = dm;
	}
	
	public void ScatterTrees()
	{
		string[] treePrefabPaths = new string[] {
				"Track/CI/CI_Common/Props/CI_Tree_A001",
				"Track/CI/CI_Common/Props/CI_Tree_A002",
				"Track/CI/CI_Common/Props/CI_Tree_A003",
				"Track/CI/CI_Common/Props/CI_Tree_A004",
			};
		
		List<GameObject> prefabs = new List<GameObject>();
		foreach (string path in treePrefabPaths)
		{
			GameObject prefab = ResourceManager.Instance.Load(path) as GameObject;
			// Missing prefabs are skipped, so the pick below only chooses among those that loaded.
			if (prefab == null)
				continue;
			
			if(ResourceManager.Instance != null && ResourceManager.IsLoadFromBundle)
			{
				if (prefab is GameObject)
					Utility.ReassignShaderUseSharedMaterial(prefab);
			}
			
			prefabs.Add(prefab);
		}
		
		IList<TrackDistanceMap.Cell> cells = distanceMap.GetCells(40, 50);
		
		foreach (TrackDistanceMap.Cell cell in cells)
		{
			float dist = cell.trackDistance;
			if (dist < trackTheme.StartZoneDistance ||
			    dist > trackData.GoalDistance - 60.0f)
				continue;
			
			ScatterTreeInBound(cell.bound, cell.trackDistance, prefabs);
		}
		
	}
	
	private void ScatterTreeInBound(Bounds bnd, float trackDistance, IList<GameObject> prefabs)
	{	
		// A fixed 10 is used here, independent of the theme's DistanceMapCellSize.
		float cellSize = 10.0f;
		
		for (int i = 0; i < 1; ++i)
		{
			float x = Random.Range(0.0f, 1.0f) * cellSize + (bnd.center.x - cellSize * 0.5f);
			float z = Random.Range(0.0f, 1.0f) * cellSize + (bnd.center.z - cellSize * 0.5f);
			
			Vector3[] testBoundPoints = new Vector3[] {
				new Vector3(x - treeTestRadius, 0, z - treeTestRadius),
				new Vector3(x + treeTestRadius, 0, z - treeTestRadius),
				new Vector3(x + treeTestRadius, 0, z + treeTestRadius),
				new Vector3(x - treeTestRadius, 0, z + treeTestRadius)
			};
			
			if (quadtree.IntersectionTest(testBoundPoints))
				continue;
			
			Vector3[] boundPoints = new Vector3[] {
				new Vector3(x - treeRadius, 0, z - treeRadius),
				new Vector3(x + treeRadius, 0, z - treeRadius),
				new Vector3(x - treeRadius, 0, z + treeRadius),
				new Vector3(x + treeRadius, 0, z + treeRadius)
			};
			
			quadtree.Insert(new TrackQuadQTNode(boundPoints));
			
			GameObject prefab = prefabs[Random.Range(0, prefabs.Count)];
			GameObject tr = GameObject.Instantiate(prefab) as GameObject;
			tr.name = "Tree";
			Transform treetrans = tr.transform;
			// Unlike buildings, trees get no elevation offset, layer or material variation.
			treetrans.position = new Vector3(x, -0.45f, z);
			treetrans.localScale = Vector3.one * 1.5f;
			
			var node = nodeAccess.GetNode(trackDistance);
			tr.transform.parent = node.transform;
		}
	}
}
}
