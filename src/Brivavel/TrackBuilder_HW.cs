namespace Brivavel
{
	/// <summary>
	/// The highway: the highway builder's walls, guards, props and buildings. Its four variations
	/// go round the highway theme's three presets (variation 4 takes the first).
	/// </summary>
	[TrackBuilder("Highway")]
	public class TrackBuilder_HW : TrackBuilder_HWN
	{
		public TrackBuilder_HW(int lighting, int variationid)
			: base(lighting, (variationid - 1) % 3 + 1)
		{
		}
	}
}
