// Stand-in for the MAT SDK (MATSDK.MATBinding, MATSDK.MATEvent) beside src/MATSDK: install and event measurement, with no measuring server here, so calls are accepted and dropped.
namespace MATSDK
{
	public class MATEvent
	{
		public string name;
		/// <summary>The event's items, MATItem values of src/MATSDK (which is built on top of this assembly, hence the plain array type).</summary>
		public System.Array eventItems;
		public string currencyCode;
		public string advertiserRefId;
		public string attribute1;
		public string attribute2;

		public MATEvent(string name)
		{
			this.name = name;
		}
	}

	public class MATBinding
	{
		public static void Init(string advertiserId, string conversionKey) { }
		public static void SetPackageName(string packageName) { }
		public static void SetFacebookEventLogging(bool enable, bool limitUsage) { }
		public static void SetDelegate(bool enable) { }
		public static void SetUserId(string userId) { }
		public static void MeasureSession() { }
		public static void MeasureEvent(MATEvent matEvent) { }
	}
}
