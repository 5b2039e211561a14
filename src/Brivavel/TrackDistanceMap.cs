namespace Brivavel {
	using System.Linq;
	using System.Collections;
	using System.Collections.Generic;

	using UnityEngine;

	public class TrackDistanceMap {
		public class Cell {
			public int index;
			public float trackDistance;
			public Bounds bound;
		}

		private float xCenter;			// the center of the map
		private float zCenter;
		private float cellSize;			// the size of the cell in world unit
		private int xCount;				// number of cell in each row
		private int zCount;				// number of cell in each column
		private float xOrigin;			// xorigin of the cell
		private float zOrigin;			// zorigin of the cell
		private float invCellSize;		// inverse of the cell size

		private IList<int> distances;	// distances to be store in an array form

		private IList<float> trackDists;	// the corresponding track distance at each cell
		
		public float CELL_SIZE = 10;

		public TrackDistanceMap(TrackData trackData, float cellSize) {
			this.CELL_SIZE = cellSize;
			// The grid spans twice the track bounds on each axis plus a margin of 8 cells per
			// side, e.g. bounds 100x60 with cell size 10 gives 20+16=36 by 12+16=28 cells.
			var x = trackData.WorldBounds.size.x * 2;
			var z = trackData.WorldBounds.size.z * 2;
			var xCount = Mathf.CeilToInt((x + CELL_SIZE * 8 * 2) / CELL_SIZE);
			var zCount = Mathf.CeilToInt((z + CELL_SIZE * 8 * 2) / CELL_SIZE);
			var center = trackData.WorldBounds.center;
			// Snapping the center to a multiple of the cell size keeps cell edges on that same
			// lattice whenever the counts are even.
			var xC = CELL_SIZE * Mathf.Floor(center.x / CELL_SIZE);
			var zC = CELL_SIZE * Mathf.Floor(center.z / CELL_SIZE);
			Initialize(xC, zC, CELL_SIZE, xCount, zCount);
			InitializeTrackData(trackData);
		}

		public void Initialize(float xCenter, float zCenter, float cellSize, int xCount, int zCount) {
			this.xCenter = xCenter;
			this.zCenter = zCenter;
			this.cellSize = cellSize;
			this.xCount = xCount;
			this.zCount = zCount;
			// The origin is the lower corner of cell 0, so the grid extends half its width on each
			// side of the center.
			this.xOrigin = xCenter - xCount * cellSize * 0.5f;
			this.zOrigin = zCenter - zCount * cellSize * 0.5f;
			this.invCellSize = 1 / cellSize;
			InitializeBase();
		}

		/// Get a list of cells that are within the specificed track distances
		public IList<TrackDistanceMap.Cell> GetCells(float lowerBound, float higherBound) {
			if (distances == null && distances.Count == 0) {
				return null;
			}
			int min = Mathf.CeilToInt(lowerBound * invCellSize);
			int max = Mathf.FloorToInt(higherBound * invCellSize);

			if (min > max) // no cell satisfies this requirement
                return null;

            // Populate the results
            IList<TrackDistanceMap.Cell> results = new List<TrackDistanceMap.Cell>();
			for (int i = 0, count = distances.Count; i < count; ++i) {
				int distToStart = distances[i];
				if (distToStart < min || distToStart > max)
					continue;

				TrackDistanceMap.Cell cell = new TrackDistanceMap.Cell();
				cell.bound = new Bounds(PositionAtIndex(i) + new Vector3(cellSize * 0.5f, 0, cellSize * 0.5f), new Vector3(cellSize, cellSize, cellSize));
				cell.trackDistance = trackDists[i];
				results.Add(cell);
			}
			return results;
		} //~GetCells()

		// Given a position, the distance is the nearest distance away from the track.
		public float GetDistanceAtPosition(Vector3 position) {
			int index = IndexAtPosition(position);
			// Distances are stored in cells, so this converts back to world units; a position
			// outside the grid gives an out-of-range index, and an unreached cell returns
			// -cellSize.
			return distances[index] * cellSize;
		} //~GetDistanceAtPosition()

		private void InitializeBase() {
			// A value of -1 marks a cell that no track sample or spread step has reached.
			this.distances = new int[xCount * zCount];
			for (int i = 0, count = this.distances.Count; i < count; ++i) {
				this.distances[i] = -1;
			}

			this.trackDists = new float[xCount * zCount];
			for (int i = 0, count = this.trackDists.Count; i < count; ++i) {
				// float.MinValue marks that no track distance has been assigned yet, and
				// InitializeTrackData tests for it.
				this.trackDists[i] = float.MinValue;
			}
		} //~InitializeBase()

		private int Index(int row, int col) {
			return row * xCount + col;
		} //~Index

		private int IndexAtPosition(Vector3 position) {
			int col = Mathf.FloorToInt((position.x - xOrigin) * invCellSize);
			int row = Mathf.FloorToInt((position.z - zOrigin) * invCellSize);
			// No bounds check: positions left of or below the origin give negative or wrapped
			// indexes.
			return col + row * xCount;
		} //~IndexAtPosition()

		private Vector3 PositionAtIndex(int index) {
			int col = index % xCount;
			int row = index / xCount;
			// Returns the lower corner of the cell, not its center.
			return new Vector3(xOrigin + col * cellSize, 0, zOrigin + row * cellSize);
		}

		/////////// INITIALIZATION  of DISTANCES
		public void InitializeTrackData(TrackData trackData) {
			List<int> occupiedOnly = new List<int>();
			// Sampling the track every cellSize keeps consecutive samples at most about one cell
			// apart, so the seed cells form a connected line.
			for (float i = 0; i < trackData.Length; i += cellSize) {
				Vector3 point = trackData.CanvasToWorld(trackData.PointAtDistanceFromStart(i));
				int index = IndexAtPosition(point);
				if (index < 0 || index >= this.distances.Count)
					continue;

				// occupied by what we want to put out.
				if (this.distances[index] == -1)
					this.distances[index] = 0;

				// Where the track passes a cell more than once, the first pass along the track
				// wins.
				if (this.trackDists[index] == float.MinValue)
					this.trackDists[index] = i;

				// A cell can be added more than once here; duplicates only repeat work in the
				// spread below.
				occupiedOnly.Add(index);
			}
			float maxDistance = 10;

			List<int> adjacentList = occupiedOnly;
			List<int> newList = null;
			// Breadth-first spread with 8-way neighbours, so a distance d is a chessboard count of
			// cells; cells farther than maxDistance-1 cells keep -1.
			for (int d = 1; d < maxDistance; ++d) {
				newList = new List<int>();
				for (int i = 0; i < adjacentList.Count; ++i) {
					int index = adjacentList[i];
					IList<int> adjacentCells = AdjacentCells(index);
					foreach (int adjacentIndex in adjacentCells) {
						// Only strictly smaller distances are overwritten, so each cell keeps the
						// first nearest track stretch reached.
						if (this.distances[adjacentIndex] != -1 && this.distances[adjacentIndex] <= d)
							continue;
						this.distances[adjacentIndex] = d;
						// The neighbour inherits the track distance of the cell it was reached
						// from, which is how the nearest stretch propagates outward.
						this.trackDists[adjacentIndex] = this.trackDists[index];
						newList.Add(adjacentIndex);
					} //~foreach (int adjacentIndex in adjacentCells)
				} //~for (int i = 0; i < adjacentList.Count; ++i) 
				adjacentList = newList;
			} //~for (int d = 1; d < maxDistance; ++d)
		}

		// Return the list of cell index that is next to the specified index
		private IList<int> AdjacentCells(int index) {
			var row = index / xCount;
			var col = index % xCount;
			var hasLeft = col != 0;
			var hasRight = col != xCount - 1;
			var hasUp = row != 0;
			var hasDown = row != zCount - 1;

			IList<int> indexes = new List<int>();
			if (hasLeft && hasUp) indexes.Add(Index(row - 1, col - 1));
			if (hasUp) indexes.Add(Index(row - 1, col));
			if (hasRight && hasUp) indexes.Add(Index(row - 1, col + 1));
			if (hasLeft) indexes.Add(Index(row, col - 1));
			if (hasRight) indexes.Add(Index(row, col + 1));
			if (hasLeft && hasDown) indexes.Add(Index(row + 1, col - 1));
			if (hasDown) indexes.Add(Index(row + 1, col));
			if (hasRight && hasDown) indexes.Add(Index(row + 1, col + 1));
			return indexes;
		} //~AdjacentCells()
	} //~class
}
