// Stand-in for the vehicle physics package (drivetrain, fuel tanks, axles, wheels, car dynamics and
// engine sound): a small working model. Throttle, brake and steering move the vehicle along its
// heading and the engine burns fuel from the tanks; nothing moves on an empty tank.
using UnityEngine;

public class Drivetrain : MonoBehaviour
{
	/// <summary>Speed in m/s.</summary>
	public float velo;
	public float FakeVeloKmh;
	/// <summary>Inputs: throttle, brake and handbrake 0 to 1, steering -1 (left) to 1 (right).</summary>
	public float throttle, brake, handbrake, steering;
	/// <summary>Ratios of reverse, neutral and the forward gears; first is the index of first gear.</summary>
	public float[] gearRatios = { -4f, 0f, 4f, 2.5f, 1.6f, 1f };
	public int gear = 2;
	public int first = 2;
	public bool automatic = true;
	public bool canStall;
	public float maxSpeed = 30f;
	public float acceleration = 3f;
	/// <summary>Degrees a second that full steering turns at speed.</summary>
	public float turnRate = 40f;
	/// <summary>Litres per 100 km.</summary>
	public float fuelConsumption = 40f;
	public FuelTank[] fuelTanks = new FuelTank[0];

	private void Update()
	{
		float dt = Time.deltaTime;
		bool fuel = fuelTanks.Length == 0 || fuelTanks[0].currentFuel > 0f;
		float accel = (fuel && gear >= first ? throttle * acceleration : 0f) - (brake + handbrake) * 8f - 0.2f;
		velo = Mathf.Clamp(velo + accel * dt, 0f, maxSpeed);
		FakeVeloKmh = velo * 3.6f;
		if (automatic)
			gear = first + Mathf.FloorToInt(Mathf.Min(velo / maxSpeed, 0.99f) * (gearRatios.Length - first));
		transform.Rotate(0f, steering * turnRate * Mathf.Min(velo / 5f, 1f) * dt, 0f);
		transform.position += transform.forward * velo * dt;
		if (fuel && fuelTanks.Length > 0)
			fuelTanks[0].currentFuel = Mathf.Max(0f, fuelTanks[0].currentFuel - fuelConsumption * (velo * dt / 100000f + dt / 360000f));
	}
}

public class FuelTank : MonoBehaviour
{
	public float tankCapacity = 100f;
	public float currentFuel = 100f;
}

public class Wheel : MonoBehaviour
{
	public bool powered;
	public float suspensionTravel;
	public float maxSteeringAngle;
	public float suspensionRate;
	public CarDynamics.Tires tires;
}

[System.Serializable]
public class Axle
{
	public Wheel leftWheel;
	public Wheel rightWheel;
	public bool powered;
	public float maxSteeringAngle;
	public float suspensionTravel = 0.2f;
	public float suspensionRate = 20000f;
	public float antiRollBarRate;
	public float brakeFrictionTorque;
	public float handbrakeFrictionTorque;
	public float bumpRate;
	public float reboundRate;
	public float fastBumpFactor;
	public float fastReboundFactor;
	public float camber;
	public float caster;
	public float deltaCamber;
	public float oldCamber;
	public float forwardGripFactor = 1f;
	public float sidewaysGripFactor = 1f;
	public float tiresPressure;
	public float optimalTiresPressure;
	public CarDynamics.Tires tires;
}

public class Axles : MonoBehaviour
{
	public Axle frontAxle = new Axle();
	public Axle rearAxle = new Axle();
	public Axle[] otherAxles = new Axle[0];
	public Wheel[] allWheels = new Wheel[0];

	public Axle[] All()
	{
		var all = new Axle[otherAxles.Length + 2];
		all[0] = frontAxle;
		all[1] = rearAxle;
		otherAxles.CopyTo(all, 2);
		return all;
	}

	/// <summary>Collects the wheels of every axle.</summary>
	public void SetWheels()
	{
		var wheels = new System.Collections.Generic.List<Wheel>();
		foreach (var a in All())
		{
			if (a.leftWheel != null) wheels.Add(a.leftWheel);
			if (a.rightWheel != null) wheels.Add(a.rightWheel);
		}
		allWheels = wheels.ToArray();
	}
}

public class CarDynamics : MonoBehaviour
{
	public enum Tires { competition_front, competition_rear, road, offroad }

	/// <summary>Gives each wheel its axle's suspension, steering and drive.</summary>
	public void SetWheelsParams()
	{
		foreach (var a in GetComponent<Axles>().All())
			foreach (var w in new[] { a.leftWheel, a.rightWheel })
				if (w != null)
				{
					w.powered = a.powered;
					w.suspensionTravel = a.suspensionTravel;
					w.suspensionRate = a.suspensionRate;
					w.maxSteeringAngle = a.maxSteeringAngle;
				}
	}

	public void SetTiresType()
	{
		foreach (var a in GetComponent<Axles>().All())
			foreach (var w in new[] { a.leftWheel, a.rightWheel })
				if (w != null) w.tires = a.tires;
	}
}

public class SoundController : MonoBehaviour
{
	public Wheel[] wheels = new Wheel[0];
	public void UpdateWheels() => wheels = GetComponent<Axles>().allWheels;
}
