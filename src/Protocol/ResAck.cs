public sealed class ResAck : PBMessage<ResAck, ResAck.Builder>
{

	public static class Types
	{
		// The numbers of Result's; 1 is a done answer where the screens check for it.
		public enum ResAckCode
		{
			INSUFFICIENT_CASH = 5,
			INSUFFICIENT_COIN = 6,
		}
	}

	public sealed class Builder : PBBuilder<ResAck, Builder>
	{
	}
}
