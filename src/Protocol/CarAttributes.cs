/// <summary>
/// Holds five attribute ints plus a Total, read through numbered fields 1 to 6. Total is read-only
/// here: the Builder has no setter for it, and nothing in this file adds the five attributes
/// together.
/// </summary>
public sealed class CarAttributes : PBMessage<CarAttributes, CarAttributes.Builder>
{
	[PBField(1)] public int AttribMaxSpd => Get<int>();
	[PBField(2)] public int AttribAcc => Get<int>();
	[PBField(3)] public int AttribStability => Get<int>();
	[PBField(4)] public int AttribDrift => Get<int>();
	[PBField(5)] public int AttribCommon => Get<int>();
	[PBField(6)] public int Total => Get<int>();

	public sealed class Builder : PBBuilder<CarAttributes, Builder>
	{
		/// <summary>
		/// Builder getters read back through Msg rather than keeping copies, so they report what
		/// the message holds at that moment.
		/// </summary>
		public int AttribMaxSpd => Msg.AttribMaxSpd;
		public Builder SetAttribMaxSpd(int v) => Set(v);
		public int AttribAcc => Msg.AttribAcc;
		public Builder SetAttribAcc(int v) => Set(v);
		public int AttribStability => Msg.AttribStability;
		public Builder SetAttribStability(int v) => Set(v);
		public int AttribDrift => Msg.AttribDrift;
		public Builder SetAttribDrift(int v) => Set(v);
		/// <summary>
		/// AttribCommon has a setter but no matching getter on the Builder, so read it from the
		/// built message.
		/// </summary>
		public Builder SetAttribCommon(int v) => Set(v);
	}
}
