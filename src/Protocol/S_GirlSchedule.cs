/// <summary>
/// Declares no fields. It only names the EMOTION values PEEVISH, FEEL_PEEVISH and JOYFUL as 0 to 2.
/// </summary>
public sealed class S_GirlSchedule : PBMessage<S_GirlSchedule, S_GirlSchedule.Builder>
{

	public static class Types
	{
		public enum EMOTION
		{
			PEEVISH = 0,
			FEEL_PEEVISH = 1,
			JOYFUL = 2,
		}
	}

	public sealed class Builder : PBBuilder<S_GirlSchedule, Builder>
	{
	}
}
