using System.Collections.Generic;

namespace Brivavel
{
	/// <summary>
	/// Cuts road quads along shadow outlines and writes the pieces into a collector.
	/// </summary>
	public interface ITrackShadowCutter
	{
		void Process(IList<TrackPolygonQuad> input, ITrackGeometryCollector collector);
	}
}
