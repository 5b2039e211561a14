public sealed class ResAck : PBMessage<ResAck, ResAck.Builder>
{

	public static class Types
	{
		public enum ResAckCode
		{
			INSUFFICIENT_CASH = 0,
			INSUFFICIENT_COIN = 1,
		}
	}

	public sealed class Builder : PBBuilder<ResAck, Builder>
	{
	}
}
