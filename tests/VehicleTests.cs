/*
 * Tests chassis axles, a drag race timer and gamepad input, using objects built in code and frames
 * advanced by hand. The Chassis helper builds an inactive chassis under a truck that has Axles,
 * CarDynamics and SoundController. It also sets a rear travel and a front rate, so the tests can
 * see these values passed on to the axles that are made when the chassis is shown.
 */
using UnityEngine;
using Xunit;

public class VehicleTests
{
	public VehicleTests() => Play.Reset();

	private static ChassisProperties Chassis(out Axles axles)
	{
		var truck = new GameObject("truck");
		axles = truck.AddComponent<Axles>();
		truck.AddComponent<CarDynamics>();
		truck.AddComponent<SoundController>();
		axles.rearAxle.suspensionTravel = 0.3f;
		axles.frontAxle.suspensionRate = 30000;
		var go = new GameObject("chassis");
		go.SetActive(false);
		go.transform.parent = truck.transform;
		var c = go.AddComponent<ChassisProperties>();
		var wheel = go.AddComponent<Wheel>();
		// The first entry maps onto the rear axle, and the other three become otherAxles. The last
		// two of these are liftable, with a steering angle of 15.
		c.Axles = new[]
		{
			new ChassisAxleData { Powered = true },
			new ChassisAxleData { SteeringAngle = 10, LeftWheel = wheel },
			new ChassisAxleData { Liftable = true, SteeringAngle = 15 },
			new ChassisAxleData { Liftable = true, SteeringAngle = 15 },
		};
		return c;
	}

	[Fact]
	public void ShownChassisBuildsItsExtraAndLiftableAxles()
	{
		var chassis = Chassis(out var axles);
		chassis.Show(true);

		Assert.True(chassis.gameObject.activeSelf && chassis.IsLiftableAxle());
		Assert.True(axles.rearAxle.powered);
		// The rear axle ends up with the 30000 rate that was set on the front axle.
		Assert.Equal(30000, axles.rearAxle.suspensionRate);
		Assert.Equal(3, axles.otherAxles.Length);
		Assert.Equal((0.3f, 10f), (axles.otherAxles[0].suspensionTravel, axles.otherAxles[0].maxSteeringAngle));
		// A liftable axle starts raised, with no travel and no steering.
		Assert.Equal((0f, 0f), (axles.otherAxles[1].suspensionTravel, axles.otherAxles[1].maxSteeringAngle));
		var wheel = chassis.GetComponent<Wheel>();
		Assert.Equal((0.3f, 10f), (wheel.suspensionTravel, wheel.maxSteeringAngle));
		Assert.Contains(wheel, chassis.GetComponentInParent<SoundController>().wheels);
	}

	[Fact]
	public void LiftableAxleIsLoweredRaisedAndSwitchedOverFrames()
	{
		var chassis = Chassis(out var axles);
		chassis.Show(true);
		// Position 1 is raised and -1 is lowered.
		Assert.Equal(1, chassis.GetAxlePosition());

		chassis.LowerAxle();
		Play.Frames(15);
		Assert.Equal(-1, chassis.GetAxlePosition());
		// Lowering takes several frames. After 15 frames the travel is between 0.1 and 0.2, and
		// after 35 frames both liftable axles reach 0.35 with their 15 degrees of steering back.
		Assert.InRange(axles.otherAxles[1].suspensionTravel, 0.1f, 0.2f);
		Play.Frames(20);
		Assert.Equal((0.35, 0.35), (System.Math.Round(axles.otherAxles[1].suspensionTravel, 3), System.Math.Round(axles.otherAxles[2].suspensionTravel, 3)));
		Assert.Equal((15f, 15f), (axles.otherAxles[1].maxSteeringAngle, axles.otherAxles[2].maxSteeringAngle));

		chassis.RiseAxle();
		Play.Frames(40);
		Assert.Equal((0f, 0f), (axles.otherAxles[1].suspensionTravel, axles.otherAxles[1].maxSteeringAngle));
		Assert.Equal((0f, 0f), (axles.otherAxles[2].suspensionTravel, axles.otherAxles[2].maxSteeringAngle));
		Assert.Equal(1, chassis.GetAxlePosition());

		chassis.SwitchAxle();
		// SwitchAxle flips the position at once, with no frames in between.
		Assert.Equal(-1, chassis.GetAxlePosition());
		chassis.SwitchAxle();
		Assert.Equal(1, chassis.GetAxlePosition());
	}

	[Fact]
	public void DragraceTimesNoughtToTargetSpeed()
	{
		var drive = Play.Add<Drivetrain>("car");
		var race = drive.gameObject.AddComponent<Dragrace>();
		race.TargetSpeed = 50;
		drive.throttle = 1;
		// 200 frames at 1/30 s are about 6.7 s, enough for the timer to stop between 4.5 and 5.2
		// s.
		Play.Frames(200);
		Assert.InRange(race.AccelerationTime, 4.5f, 5.2f);
	}

	[Fact]
	public void GamepadMapsTriggersWithDeadZonesAndFiresButtonActions()
	{
		var pad = new GameObject("pad").AddComponent<GamepadPlayerInput>();
		int left = 0, right = 0;
		bool horn = false;
		pad.BindCallbacks(() => left++, () => right++, on => horn = (bool)on, null);

		// Before any axis has been set, both triggers read 0.
		pad.GetInput(out float throttle, out float brake, out float steer, out float handbrake);
		Assert.Equal((0f, 0f), (throttle, brake));
		Input.SetAxis("ThrottleAxis", -1);
		Input.SetAxis("BrakeAxis", 0.5f);
		Input.SetAxis("SteeringAxis", 0.15f);
		pad.GetInput(out throttle, out brake, out steer, out handbrake);
		// Trigger axes map -1..1 onto 0..1 as (v + 1) / 2, so brake 0.5 gives 0.75 and throttle -1
		// gives 0. Steering 0.15 falls inside a dead zone and reads 0.
		Assert.Equal((0f, 0.75f, 0f), (throttle, brake, steer));
		Input.SetAxis("ThrottleAxis", 0);
		Input.SetAxis("SteeringAxis", -0.5f);
		pad.GetInput(out throttle, out brake, out steer, out handbrake);
		// By the same mapping, a throttle axis of 0 now gives 0.5.
		Assert.Equal((0.5f, -0.5f), (throttle, steer));

		Input.SetAxis("DirLeft", 1);
		Input.SetAxis("Horn", 1);
		Play.Frames(2);
		Assert.Equal((1, 0, true), (left, right, horn));
		Input.SetAxis("Horn", 0);
		Input.SetAxis("DirRight", 1);
		Play.Frames(1);
		// Releasing Horn calls back with false, and DirLeft, which is still held, does not fire
		// again.
		Assert.Equal((1, 1, false), (left, right, horn));
	}
}
