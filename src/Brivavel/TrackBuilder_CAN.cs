namespace Brivavel
{
	/// <summary>
	/// California at night: the California track with the scene lit as a night scene, so car
	/// lights and the light buffer come on.
	/// </summary>
	[TrackBuilder("CaliforniaNight")]
	public class TrackBuilder_CAN : TrackBuilder_CA
	{
		public TrackBuilder_CAN(int lighting, int variationid)
			: base(lighting, variationid)
		{
		}

		protected override bool BuildLighting()
		{
			base.BuildLighting();
			TrackDirectionalLight directionalLight = GetSceneDirectionalLight();
			if (directionalLight != null)
				directionalLight.isNightScene = true;
			CreateLightBufferRenderer();
			return true;
		}
	}
}
