/*
 * Keeps a set of float intervals that do not overlap and stay sorted by start as they are added.
 * Add merges each new interval with any interval it overlaps. Split cuts every interval at
 * multiples of a section length. The minus operator removes one set's intervals from another's,
 * then rebuilds the result through Add so it is merged and sorted again. Intervals whose ends only
 * touch are kept as separate entries.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Brivavel
{
	public class TrackRange
	{
		public struct Range
		{
			public float Start;
			public float End;
		}

		private List<Range> ranges;

		public TrackRange()
		{
			ranges = new List<Range>();
		}

		public TrackRange(float start, float end)
		{
			ranges = new List<Range>();
			ranges.Add(new Range { Start = start, End = end });
		}
		
		/// <summary>
		/// Returns the live list, so edits made through it bypass the merging and sorting that Add
		/// performs.
		/// </summary>
		public List<Range> Ranges
		{
			get{return ranges;}
		}
		
		private void Sort()
		{
			ranges.Sort((a, b) =>
			            {
				int ret = a.Start.CompareTo(b.Start);
				return ret;
			});
		}
		
		/// <summary>
		/// Endpoints are excluded: for [2,5], points 2 and 5 give false and 3 gives true.
		/// </summary>
		public bool Intersection(float point)
		{
			foreach (Range range in ranges)
			{
				if (range.Start < point && point <range.End)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Unlike Add, ranges whose ends only touch count as intersecting here, so [0,5] tested
		/// against (5,8) returns true.
		/// </summary>
		public bool Intersection(float start, float end)
		{
			foreach (Range range in ranges)
			{
				//当前区间不完全在start的左侧
				if (!(range.Start < start && range.End < start))
				{
					//当前区间不完全在end的右侧
					if (!(range.Start > end && range.End > end))
					{
						return true;
					}
				}
			}
			return false;
		}
		
		public void Add(float start, float end)
		{
			// Reversed intervals and zero-length intervals are ignored.
			if (start > end)
			{
				return;
			}

			if (Mathf.Abs(start - end) < float.Epsilon)
			{
				return;
			}
			
			// Each pass absorbs or removes at most one overlapping range, then restarts the scan
			// because RemoveAt shifts the indices. The loop ends when an existing range already
			// covers the new interval or nothing overlaps it. Example: with [0,5] and [7,9]
			// stored, Add(3,8) widens to [0,8], then to [0,9], then inserts that interval.
			while (true)
			{
				bool overlapped = false;
				bool rangeUpdated = false;
				for (int i = 0; i < ranges.Count; i++)
				{
					Range range = ranges[i];
					if (range.End <= start || range.Start >= end)
					{
						continue;
					}
					else if (start <= range.Start && range.End <= end)
					{
						ranges.RemoveAt(i);
						rangeUpdated = true;
						break;
					}
					else if (range.Start <= start && end <= range.End)
					{
						overlapped = true;
						break;
					}
					else if (start < range.Start)
					{
						end = range.End;
						ranges.RemoveAt(i);
						rangeUpdated = true;
						break;
					}
					else if (range.Start < start)
					{
						start = range.Start;
						ranges.RemoveAt(i);
						rangeUpdated = true;
						break;
					}
				}
				
				if (overlapped)
				{
					break;
				}
				
				if (!rangeUpdated)
				{
					ranges.Add(new Range { Start = start, End = end });
					Sort();
					break;
				}
			}
		}

		public TrackRange Split(float sectionLength)
		{
			TrackRange result = new TrackRange();
			
			for (int i = 0, count = ranges.Count; i < count; i++)
			{
				Range range = ranges[i];
				float rangeStart = range.Start;
				float rangeEnd = range.End;
				float totalLen = range.End - range.Start;

				float start = rangeStart;
				// Example: range [2.5,7] with length 3 gives [2.5,3], [3,6] and [6,7]. A range
				// that ends exactly on a grid line produces a final zero-length piece, which Add
				// discards.
				int cellStart = Mathf.FloorToInt(rangeStart / sectionLength);
				while (true)
				{
					float end = (cellStart+1) * sectionLength;
					if (end > rangeEnd)
					{
						result.Add(start, rangeEnd);
						break;
					}
					else
					{
						result.Add(start, end);
					}
					
					cellStart += 1;
					start = end;
				}
			}
			return result;
		}


		/// <summary>
		/// Each interval of B is applied in turn. Every current piece is popped from the end and
		/// then kept, clipped or dropped into tmp, which becomes the working set for the next
		/// interval of B. Example: A [0,10] minus B [3,4] gives [0,3] and [4,10].
		/// </summary>
		public static TrackRange operator -(TrackRange A, TrackRange B)
		{
			TrackRange ret = new TrackRange();
			ret.ranges.AddRange(A.ranges);
			for (int i = 0; i < B.ranges.Count; i++)
			{
				Range R = B.ranges[i];
				TrackRange tmp = new TrackRange();
				while (ret.ranges.Count > 0)
				{
					Range tmp0 = ret.ranges[ret.ranges.Count - 1];
					ret.ranges.RemoveAt(ret.ranges.Count - 1);

					if (tmp0.End <= R.Start || tmp0.Start >= R.End)
					{
						tmp.ranges.Add(tmp0);
					}
					else if (tmp0.Start <= R.Start && tmp0.End >= R.End)
					{
						// Produces a zero-length piece when R shares an endpoint with tmp0; the
						// final length filter removes it.
						tmp.ranges.Add(new Range { Start = tmp0.Start, End = R.Start });
						tmp.ranges.Add(new Range { Start = R.End, End = tmp0.End });
					}
					else if (tmp0.Start >= R.Start && tmp0.End <= R.End)
					{
						continue;
					}
					else if (tmp0.Start < R.Start)
					{
						tmp.ranges.Add(new Range { Start = tmp0.Start, End = R.Start });
					}
					else if (tmp0.Start > R.Start)
					{
						tmp.ranges.Add(new Range { Start = R.End, End = tmp0.End });
					}
				}
				ret = tmp;
			}

			// Pieces of length 0.1 or less are dropped. Re-adding through Add restores the sorted
			// order that popping from the end reversed.
			TrackRange realResult = new TrackRange();
			foreach (Range range in ret.ranges)
			{
				if (Mathf.Abs(range.Start - range.End) > 0.1f)
				{
					realResult.Add(range.Start, range.End);
				}
			}

			return realResult;
		}
	}
}
