using UnityEngine;

/// <summary>
/// The player's side of a vehicle: its chassis, suspension and handbrake.
/// </summary>
public class VehicleInputManager : MonoBehaviour
{
	public GameObject[] ExteriorObjects = new GameObject[0];
	public ChassisProperties[] Chassis = new ChassisProperties[0];

	protected Transform _transf;
	protected ChassisProperties _activeChassis;

	private bool _handBrake;

	#region Garage
	/// <summary>
	/// Applies the vehicle's chassis and gears.
	/// </summary>
	public void SetProperties(VehicleProperties vp)
	{
		SetChassis(vp);
		GetComponent<Drivetrain>().gearRatios = vp.GetGears();
	}

	/// <summary>
	/// The chassis shown on the vehicle.
	/// </summary>
	public ChassisProperties GetChassis()
	{
		return _activeChassis;
	}

	public ChassisProperties GetChassis(int id)
	{
		foreach (ChassisProperties c in Chassis)
		{
			if (c.ID == id)
				return c;
		}
		return null;
	}

	/// <summary>
	/// Shows the vehicle's active chassis (the first one when it has none of that ID) and hides the others.
	/// </summary>
	public void SetChassis(VehicleProperties vp)
	{
		ChassisProperties active = GetChassis(vp.ActiveChassis) ?? Chassis[0];
		foreach (ChassisProperties c in Chassis)
		{
			if (c != active)
				c.Show(false);
		}
		active.Show(true);
		_activeChassis = active;
	}

	/// <summary>
	/// Sets the rear suspension for the load: stiffer by the towed mass's share of the vehicle's mass.
	/// </summary>
	public void SetBalancedSuspension(float towMass = 0f)
	{
		Axles axles = GetComponent<Axles>();
		float rate = axles.frontAxle.suspensionRate * (1f + towMass / GetComponent<Rigidbody>().mass);
		axles.rearAxle.suspensionRate = rate;
		foreach (Axle a in axles.otherAxles)
			a.suspensionRate = rate;
		GetComponent<CarDynamics>().SetWheelsParams();
	}

	/// <summary>
	/// Returns whether the handbrake is now on.
	/// </summary>
	public bool ToggleHandBrake()
	{
		_handBrake = !_handBrake;
		GetComponent<Drivetrain>().handbrake = _handBrake ? 1f : 0f;
		return _handBrake;
	}
	#endregion
}
