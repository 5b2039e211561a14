// Stand-in for the ad conversion-tracking plug-in (ConversionTracker): conversions are reported to no ad network here, so they are accepted and dropped.
public class ConversionTracker
{
	static ConversionTracker s_instance;

	public static ConversionTracker Instance
	{
		get
		{
			if (s_instance == null)
				s_instance = new ConversionTracker();
			return s_instance;
		}
	}

	public void Excution() { }
	public void Install() { }
	public void Registration() { }
	public void TutorialCompletion() { }
	public void PurchaseSuccess() { }
}
