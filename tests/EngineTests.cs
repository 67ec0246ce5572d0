/*
 * Checks the engine data helpers on small torque curves, and the ownership flags of chassis and
 * engine parts, which write through to the local player's items.
 */
using UnityEngine;
using Xunit;

public class EngineTests
{
	public EngineTests() => Play.Reset();

	[Fact]
	public void TorqueIsInterpolatedBelowBetweenAndAboveTheCurve()
	{
		var curve = Play.Curve(1000, 800, 2000, 1200);
		Assert.Equal(400, EngineData.GetTorqueAtRpm(500, curve));
		Assert.Equal(1000, EngineData.GetTorqueAtRpm(1500, curve));
		Assert.Equal(600, EngineData.GetTorqueAtRpm(6000, curve));
		Assert.Equal(0, EngineData.GetTorqueAtRpm(1500, new TorqueCurveData[0]));
	}

	[Fact]
	public void MaxPowerAndTorqueComeFromThePointsOrTheSampledCurve()
	{
		var curve = Play.Curve(1000, 800, 1500, 1000, 2000, 900);
		EngineData.GetMaxPower(curve, out int hp, out int rpm);
		// Power goes with torque times rpm. 900 × 2000 = 1,800,000 beats 1000 × 1500 = 1,500,000,
		// so peak power lands at 2000 rpm while peak torque stays at 1500.
		Assert.Equal((257, 2000), (hp, rpm));
		EngineData.GetMaxTorque(curve, out int nm, out rpm);
		Assert.Equal((1000, 1500), (nm, rpm));
		// The extra argument asks for the sampled curve; at 100 it must still find the same peaks
		// as the bare points.
		EngineData.GetMaxPower(curve, out hp, out rpm, 100);
		Assert.Equal((257, 2000), (hp, rpm));
		EngineData.GetMaxTorque(curve, out nm, out rpm, 100);
		Assert.Equal((1000, 1500), (nm, rpm));
	}

	[Fact]
	public void OwnershipOfChassisAndEnginesIsThePlayersItemsAndIdZeroIsAlwaysOwned()
	{
		var chassis = Play.Add<ChassisProperties>("chassis");
		var engine = Play.Add<EngineProperties>("engine");
		chassis.ID = engine.ID = 0;
		Assert.True(chassis.Owned && engine.Owned);

		chassis.ID = 5;
		engine.ID = 6;
		Assert.False(chassis.Owned || engine.Owned);
		chassis.Owned = engine.Owned = true;
		Assert.True(LocalPlayer.Instance().IsItem(5) && LocalPlayer.Instance().IsItem(6));
		chassis.Owned = false;
		Assert.False(LocalPlayer.Instance().IsItem(5));

		// A negative ID can't be marked owned: the setter leaves Owned false.
		chassis.ID = -1;
		chassis.Owned = true;
		Assert.False(chassis.Owned);
	}
}
