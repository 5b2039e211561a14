/*
 * Groups mesh instances by material in two parallel lists, where MeshList[i] holds the meshes
 * added under MaterialList[i]. AddMaterialKey keeps both lists the same length, and each material
 * appears in MaterialList at most once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Brivavel
{
	public class DrawCallMaterialEntry
	{
		public List<Material> MaterialList;
		public List<List<MeshInstance>> MeshList;
		
		public DrawCallMaterialEntry()
		{
			MaterialList = new List<Material>();
			MeshList = new List<List<MeshInstance>>();
		}
		
		public void AddMaterialKey(Material mat)
		{
			if (MaterialList.Contains(mat))
				return;
			
			MaterialList.Add(mat);
			MeshList.Add(new List<MeshInstance>());
		}
		
		public void AddMesh(Material mat, MeshInstance mesh)
		{
	        if (MaterialList.Contains(mat) == false)
	            AddMaterialKey(mat);
	
			int iMat = GetMaterialIndex(mat);
			if (iMat == -1)
				return;
			MeshList[iMat].Add(mesh);
		}
		
		private int GetMaterialIndex(Material mat)
		{
			// This is a linear search using ==, so it slows as the number of materials grows. It
			// returns -1 when the material is absent.
			for (int i = 0, cnt = MaterialList.Count; i < cnt; ++i)
			{
				if (MaterialList[i] == mat)
					return i;
			}
			
			return -1;
		}
	}
}
