namespace Brivavel
{
	/// <summary>
	/// The highway by day: the highway builder's walls, guards, props and buildings, its scene lit
	/// as a day scene (no night light, no light buffer). Its four variations go round the highway
	/// theme's three presets (variation 4 takes the first).
	/// </summary>
	[TrackBuilder("Highway")]
	public class TrackBuilder_HW : TrackBuilder_HWN
	{
		public TrackBuilder_HW(int lighting, int variationid)
			: base(lighting, (variationid - 1) % 3 + 1)
		{
		}

		protected override bool BuildLighting()
		{
			base.BuildLighting();
			GetSceneDirectionalLight().isNightScene = false;
			return true;
		}

		protected override void CreateLightBufferRenderer()
		{
		}
	}
}
