using System.Collections.Generic;

namespace Brivavel
{
	/// <summary>
	/// The shadow shapes a built scene casts, read by the shadowed mesh builders.
	/// </summary>
	public interface ISceneLightingInfo
	{
		List<IShadowPolygon> ShadowPolygons { get; }
	}
}
