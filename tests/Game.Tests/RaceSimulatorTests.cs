/*
 * Runs the race simulator to the finish and checks that finish times respond to car stats, speed
 * modifiers and corners. Car builds and starts a simulator, Run ticks it to the end, and PhaseLog
 * keeps each new phase the simulator reports. The static constructor runs first so the simulator
 * finds game data.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xunit;

/// <summary>
/// Tests in one xUnit collection never run in parallel, which matters because the game data
/// singleton is shared static state.
/// </summary>
[Collection("Engine")]
public class RaceSimulatorTests
{
	class PhaseLog : IRaceEventListener
	{
		public List<int> phases = new List<int>();
		public void OnCorner(bool isCorner, int dir, double raceTime, double realSpeed) { }
		public void ActionStep(double raceTime, double accumDistance) { }
		public void OnFinish(double raceTime, double realSpeed) { }
		public void Record(bool isCorner, double realSpeed) { }
		public void OnPhase(int nRegion, int oldPhase, int newPhase, double accumDistance) { phases.Add(newPhase); }
	}

	static RaceSimulatorTests()
	{
		// The simulator reads its tuning constants from the game data, falling back to its own
		// defaults; an empty game data object has none.
		if (GameData.Instance == null)
		{
			object data = RuntimeHelpers.GetUninitializedObject(typeof(GameData));
			// The field is set only when no instance exists, so game data set up earlier is kept.
			typeof(GameData).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, data);
		}
	}

	static CarAttributes Stats(int value)
	{
		return CarAttributes.CreateBuilder().SetAttribAcc(value).SetAttribDrift(value)
			.SetAttribMaxSpd(value).SetAttribStability(value).Build();
	}

	// Straight 300, corner 150 (drift to the right), straight 350.
	static RaceSimulator Car(int stats, IRaceEventListener listener = null, List<double> path = null)
	{
		RaceSimulator sim = new RaceSimulator(listener);
		// Path values are cumulative end distances: 300 to 450 is the 150-long corner.
		sim.SetPath(path ?? new List<double> { 300, 450, 800 }, new List<int> { 1 });
		sim.SetPerformance(Stats(stats));
		sim.OnStart();
		return sim;
	}

	static double Run(RaceSimulator sim)
	{
		// The tick cap stops a car that never finishes from hanging the test, and the assertion
		// then fails it.
		for (int i = 0; i < 100000 && !sim.isFinished; ++i)
			sim.Tick();
		Assert.True(sim.isFinished);
		return sim.resultTime;
	}

	[Fact]
	public void BetterCarFinishesSooner()
	{
		double strong = Run(Car(1200));
		double weak = Run(Car(200));
		Assert.True(strong > 0 && weak > 0);
		Assert.True(strong < weak, strong + " vs " + weak);
	}

	[Fact]
	public void BoostSpeedsUpAndMissPenaltySlowsDown()
	{
		double plain = Run(Car(600));

		RaceSimulator boosted = Car(600);
		boosted.SetSpeedAttacher(RaceSimulator.BoostSpeedup * 20, RaceSimulator.BoostDuration);
		double withBoost = Run(boosted);

		RaceSimulator missed = Car(600);
		missed.SetSpeedAttacher(RaceSimulator.TimingMissSpeedPenalty, RaceSimulator.TimingMissDuration);
		double withMiss = Run(missed);

		Assert.True(withBoost < plain, withBoost + " vs " + plain);
		Assert.True(withMiss > plain, withMiss + " vs " + plain);
	}

	[Fact]
	public void CarBrakesBeforeCornerAndDriftsThrough()
	{
		PhaseLog log = new PhaseLog();
		double withCorner = Run(Car(600, log));
		double straight = Run(Car(600, null, new List<double> { 800 }));

		// The search starts at the first braking phase, so a drift reported only before braking
		// would not count.
		int brake = log.phases.IndexOf(RaceSimulator.R_BREAK);
		Assert.True(brake >= 0, "no braking before the corner");
		Assert.Contains(log.phases.GetRange(brake, log.phases.Count - brake),
			p => p == RaceSimulator.R_DRIFT || p == RaceSimulator.R_STABIITY);
		// The straight track has the same total length, 800, so the extra time comes from the
		// corner.
		Assert.True(withCorner > straight, withCorner + " vs " + straight);
	}
}
