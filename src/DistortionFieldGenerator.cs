/*
 * Turns a mask image into a per-pixel offset field. Each opaque pixel whose red exceeds 250 is a
 * seed, and each seed flood-fills its 8-connected region of opaque pixels that no earlier seed has
 * claimed. Every claimed pixel stores its x and y distance from that seed in red and green,
 * centred on 127. Generate allocates the marks and target arrays that Fill and CalculateDistortion
 * then share, so it must run before them.
 */
using System.Collections.Generic;
using UnityEngine;

public class DistortionFieldGenerator
{
	public struct IntVector2
	{
		public int x;
		public int y;

		public IntVector2(int X, int Y) { x = X; y = Y; }
	}

	/// <summary>
	/// Row-major pixels indexed as y * width + x; Generate requires exactly width * height entries.
	/// </summary>
	protected Color32[] srcData;
	protected int width;
	protected int height;
	protected float texelScale = 5f;
	protected float invTexelScale;

	protected Color32[] target;
	/// <summary>
	/// Per-pixel state during Generate: -1 is transparent and never filled, 0 is opaque and
	/// unclaimed, 1 is already written by some fill.
	/// </summary>
	protected int[] marks;

	IntVector2[] AdjVectorOffsets = new IntVector2[]
	{
		new IntVector2(-1, -1),
		new IntVector2(0, -1),
		new IntVector2(1, -1),
		new IntVector2(-1, 0),
		new IntVector2(1, 0),
		new IntVector2(-1, 1),
		new IntVector2(0, 1),
		new IntVector2(1, 1)
	};

	public DistortionFieldGenerator(Color32[] srcData, int width, int height, float texelScale)
	{
		this.srcData = srcData;
		this.width = width;
		this.height = height;
		this.invTexelScale = 1f / this.texelScale;
	}

	public Color32[] Generate()
	{
		// Returns null before allocating anything when the array size doesn't match the
		// dimensions.
		if (srcData.Length != (width * height))
			return null;

		var seeds = new Stack<IntVector2>();
		int markedPixels = 0;
		{
			marks = new int[width * height];

			// marking validation
			for (int y = 0; y < height; ++y)
				for (int x = 0; x < width; ++x)
				{
					int curIndex = ArrayIndexAt(x, y);
					Color32 pixel = GetAt(x, y);

					if (pixel.a == 0)
					{
						// Invalid
						marks[curIndex] = -1;
						markedPixels++;
					}
					else
					{
						// Seeds sit on a stack, so the last one scanned (highest y, then highest
						// x) fills first and claims every pixel it reaches before earlier seeds
						// can.
						if (pixel.r > 250)
							seeds.Push(new IntVector2 { x = x, y = y });
						marks[curIndex] = 0;
					}
				}
		}

		target = new Color32[width * height];
		int totalPixels = width * height;
		int total = 0, pick = 0;
		// Stops once every opaque pixel is claimed or the seeds run out; opaque pixels that no
		// seed reaches keep the default all-zero Color32 in target.
		while (total < totalPixels - markedPixels && seeds.Count > 0)
		{
			IntVector2 seed = seeds.Pop();
			// A seed already claimed by an earlier seed's region returns 0 and adds nothing.
			int filled = Fill(seed, seed);

			if (filled > 0)
				pick++;
			total += filled;
		}

		return target;
	}

	/// <summary>
	/// Depth-first flood fill over the 8 neighbours using an explicit stack instead of recursion;
	/// returns how many pixels it claimed.
	/// </summary>
	private int Fill(IntVector2 point, IntVector2 seed)
	{
		int pointIndex = ArrayIndexAt(point);
		if (marks[pointIndex] != 0)
			return 0;

		int populated = 0;
		var pending = new Stack<IntVector2>();
		pending.Push(point);

		while (pending.Count > 0)
		{
			point = pending.Pop();
			pointIndex = ArrayIndexAt(point);
			// A pixel can be pushed by several neighbours before it is popped, so its mark is
			// checked again here to skip duplicates.
			if (marks[pointIndex] != 0)
				continue;

			bool bIsSeedPoint = (point.x == seed.x && point.y == seed.y);

			if (bIsSeedPoint)
			{
				Color32 seedPixel = GetAt(point);
				// The seed itself gets zero red and green rather than the 127 midpoint.
				target[pointIndex] = new Color32(0, 0, 0, seedPixel.a);
			}
			else
			{
				target[pointIndex] = CalculateDistortion(point, seed);
			}

			marks[pointIndex] = 1;
			populated++;

			for (int i = 0, n = AdjVectorOffsets.Length; i < n; ++i)
			{
				var offset = AdjVectorOffsets[i];
				var adjPoint = new IntVector2(point.x + offset.x, point.y + offset.y);

				// Check bounds
				if (adjPoint.x < 0 || adjPoint.x >= width || adjPoint.y < 0 || adjPoint.y >= height)
					continue;

				if (marks[ArrayIndexAt(adjPoint)] != 0)
					continue;

				pending.Push(adjPoint);
			}
		}

		return populated;
	}

	private Color32 CalculateDistortion(IntVector2 point, IntVector2 seed)
	{
		Color32 pixelData = GetAt(point);
		int diffX = (point.x - seed.x);
		int diffY = (point.y - seed.y);

		int distSqr = (diffX * diffX + diffY * diffY);
		float dx = diffX * 1;
		float dy = diffY * 1;

		// Each axis maps its offset to floor(offset + 127.5), clamped to 0..255: an offset of 3
		// gives 130, -3 gives 124, and offsets beyond about ±127 saturate at 255 or 0.
		Color32 ret = new Color32((byte)(Mathf.FloorToInt(Mathf.Clamp(dx + 127.5f, 0f, 255f))), (byte)(Mathf.FloorToInt(Mathf.Clamp(dy + 127.5f, 0f, 255f))), 0, pixelData.a);

		return ret;
	}

	private int ArrayIndexAt(IntVector2 vector)
	{
		return ((vector.y * width) + vector.x);
	}

	private int ArrayIndexAt(int x, int y) { return ((y * width) + x); }

	private Color32 GetAt(int x, int y)
	{
		return srcData[ArrayIndexAt(x, y)];
	}

	private Color32 GetAt(IntVector2 vector)
	{
		return srcData[ArrayIndexAt(vector)];
	}
}
