using System;
using Xunit;

/// <summary>Log and crash reports (src/Toast/LogNCrash) reaching the collector stand-in.</summary>
public class ReportTests : IClassFixture<ServerFixture>
{
	private readonly ServerFixture fixture;

	public ReportTests(ServerFixture fixture)
	{
		this.fixture = fixture;
	}

	[Fact]
	public void TheStartAndAnErrorAreReported()
	{
		// The platform login starts reporting (an info report); the developers' login leaves the
		// analytics SDK unstarted, so the main screen's promotion check fails and is reported.
		using (PlayerRun player = fixture.SignIn("reporter")) {
			// The reports are posted while the frames run.
			Func<bool> reported = () => {
				lock (fixture.Web.Reports)
					return fixture.Web.Reports.Exists(r => r.Contains("\"logLevel\":\"ERROR\""));
			};
			for (int i = 0; i < 100 && !reported(); i++)
				player.Do("frames 5");
		}
		lock (fixture.Web.Reports) {
			Assert.Contains(fixture.Web.Reports, r => r.Contains("\"logLevel\":\"INFO\"") && r.Contains("\"logType\":\"NeloInit\"") && r.Contains("\"body\":\"LogNCrash Init\""));
			string error = fixture.Web.Reports.Find(r => r.Contains("\"logLevel\":\"ERROR\""));
			Assert.NotNull(error);
			foreach (string field in new[] { "\"projectName\":\"your app key\"", "\"projectVersion\":\"1.0\"", "\"NeloSDK\":\"Unity-HTTP\"", "\"NetworkType\":\"Wi-Fi\"", "UnityException: GameAnalytics is not initialized" })
				Assert.Contains(field, error);
		}
	}
}
