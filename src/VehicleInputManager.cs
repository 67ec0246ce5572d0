using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's side of a vehicle: turns the steering scheme's input into the drivetrain's, with cruise
/// control; cameras, lights, indicators, horn, wipers and rain on the glass, handbrake, the chassis and its
/// axle, fuel, the distance travelled and the saved position; shows speed and fuel on the HUD.
/// </summary>
public class VehicleInputManager : MonoBehaviour
{
	public GameObject[] ExteriorObjects = new GameObject[0];
	public ChassisProperties[] Chassis = new ChassisProperties[0];

	/// <summary>
	/// The vehicle's cameras, the driver's first, each with its follow script.
	/// </summary>
	public GameObject[] Cameras = new GameObject[0];
	public GameObject Headlights;
	public GameObject HighBeam;
	public GameObject IndicatorLeft;
	public GameObject IndicatorRight;
	public GameObject RainDrops;
	public AudioSource Horn;
	public MonoBehaviour CameraScript;

	protected Transform _transf;
	protected CTSGameManager _gm;
	protected ChassisProperties _activeChassis;

	private Drivetrain _drivetrain;
	private FuelTank _tank;
	private PlayerInput _input;
	private CargoBase _cargo;
	private bool _handBrake;
	private int _camera;
	private int _beam;
	private int _wipers;
	private bool _cruise;
	private float _cruiseSpeed;
	private SSTools.CallbackArg _cruiseCallback;
	private bool _rain;
	private bool _rainPaused;
	private Vector3 _lastPosition;
	private float _distance;
	private float _lastFuel;
	private float _fuelConsumed;

	public CargoBase Cargo { get { return _cargo; } }
	public TrafficWaypoint Waypoint { get; set; }
	public float Velocity { get { return _drivetrain.velo; } }
	public int ActiveCamera { get { return _camera; } }

	/// <summary>
	/// Metres driven since it was last set.
	/// </summary>
	public int TravelDistance
	{
		get { return Mathf.RoundToInt(_distance); }
		set { _distance = value; }
	}

	void Awake()
	{
		_transf = transform;
		_gm = GameManager.Instance() as CTSGameManager;
		_drivetrain = GetComponent<Drivetrain>();
		_tank = _drivetrain.fuelTanks[0];
	}

	protected virtual void Start()
	{
		ResetDistancePosition();
	}

	void Update()
	{
		if (_input == null)
			return;

		float throttle, brake, steer, handbrake;
		_input.GetInput(out throttle, out brake, out steer, out handbrake);
		if (_cruise && brake > 0f)
			SetCruise(false);
		if (_cruise && _drivetrain.velo < _cruiseSpeed)
			throttle = 1f;
		_drivetrain.throttle = throttle;
		_drivetrain.brake = brake;
		_drivetrain.steering = steer;
		_drivetrain.handbrake = _handBrake ? 1f : handbrake;

		_distance += Vector3.Distance(_transf.position, _lastPosition);
		_lastPosition = _transf.position;
		_fuelConsumed += Mathf.Max(0f, _lastFuel - _tank.currentFuel);
		_lastFuel = _tank.currentFuel;
		RainDrops.SetActive(_rain && !_rainPaused && _wipers == 0);

		GameMenuHelper gmh = GameMenuHelper.Instance;
		gmh.Speed.text = Mathf.RoundToInt(_drivetrain.FakeVeloKmh) + " km/h";
		gmh.Fuel.fillAmount = _tank.currentFuel / _tank.tankCapacity;
	}

	/// <summary>
	/// Takes the steering scheme (the gamepad's when there is one), gearbox, camera, fuel and chassis for
	/// driving; cleanup starts the distance and fuel counts again.
	/// </summary>
	public virtual void Initialize(VehicleProperties vp, PlayerInput input, int Cam, int gearbox, bool cleanup)
	{
		_input = GameManager.Instance().IsGamepad() ? FindObjectsOfType<GamepadPlayerInput>()[0] : input;
		_input.BindCallbacks(OnDirLeft, OnDirRight, OnHorn, null);
		_drivetrain.automatic = gearbox != (int)GearboxType.eManual;
		SetProperties(vp);
		_tank.currentFuel = _lastFuel = Mathf.Min(vp.Fuel, _tank.tankCapacity);
		foreach (GameObject e in ExteriorObjects)
			e.SetActive(true);
		SetCamera(Cam);
		if (cleanup)
		{
			_distance = 0f;
			_fuelConsumed = 0f;
		}
		ResetDistancePosition();
	}

	#region Garage
	/// <summary>
	/// Applies the vehicle's chassis and gears.
	/// </summary>
	public void SetProperties(VehicleProperties vp)
	{
		SetChassis(vp);
		_drivetrain.gearRatios = vp.GetGears();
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
		_drivetrain.handbrake = _handBrake ? 1f : 0f;
		return _handBrake;
	}
	#endregion

	#region Controls
	/// <summary>
	/// Switches to the next camera; returns its index.
	/// </summary>
	public int ChangeCamera()
	{
		SetCamera(_camera + 1);
		if (CameraScript is CameraSmoothFollow)
			((CameraSmoothFollow)CameraScript).Reset();
		else if (CameraScript is CameraTopFollow)
			((CameraTopFollow)CameraScript).Reset();
		return _camera;
	}

	private void SetCamera(int cam)
	{
		_camera = cam % Cameras.Length;
		for (int i = 0; i < Cameras.Length; ++i)
			Cameras[i].GetComponent<Camera>().enabled = i == _camera;
		CameraScript = Cameras[_camera].GetComponent<MonoBehaviour>();
	}

	/// <summary>
	/// Returns whether the headlights are now on.
	/// </summary>
	public bool ChangeHeadlights()
	{
		Headlights.SetActive(!Headlights.activeSelf);
		HighBeam.SetActive(Headlights.activeSelf && _beam == 1);
		return Headlights.activeSelf;
	}

	/// <summary>
	/// Switches between low (0) and high (1) beam.
	/// </summary>
	public int ChangeBeam()
	{
		_beam = 1 - _beam;
		HighBeam.SetActive(Headlights.activeSelf && _beam == 1);
		return _beam;
	}

	/// <summary>
	/// Switches cruise control, which holds the current speed until braking; callback gets whether it is on.
	/// </summary>
	public void SetCruiseControl(SSTools.CallbackArg callback)
	{
		_cruiseCallback = callback;
		SetCruise(!_cruise);
	}

	private void SetCruise(bool on)
	{
		_cruise = on;
		_cruiseSpeed = _drivetrain.velo;
		_cruiseCallback(on);
	}

	/// <summary>
	/// Switches the wipers off (0), slow (1) and fast (2).
	/// </summary>
	public int OnWipers()
	{
		_wipers = (_wipers + 1) % 3;
		return _wipers;
	}

	public void StartRain(bool start)
	{
		_rain = start;
		_rainPaused = false;
	}

	public void PauseRain()
	{
		_rainPaused = true;
	}

	public void ResumeRain()
	{
		_rainPaused = false;
	}

	public void OperateAxle()
	{
		_activeChassis.SwitchAxle();
	}

	private void OnDirLeft()
	{
		IndicatorLeft.SetActive(!IndicatorLeft.activeSelf);
		IndicatorRight.SetActive(false);
	}

	private void OnDirRight()
	{
		IndicatorRight.SetActive(!IndicatorRight.activeSelf);
		IndicatorLeft.SetActive(false);
	}

	private void OnHorn(object on)
	{
		if ((bool)on)
			Horn.Play();
		else
			Horn.Stop();
	}
	#endregion

	#region Fuel and distance
	public float GetFuelLevel()
	{
		return _tank.currentFuel;
	}

	public float GetFuelConsumed()
	{
		return _fuelConsumed;
	}

	public void ResetFuelConsumed()
	{
		_fuelConsumed = 0f;
	}

	public void AddFuel(float amount)
	{
		_tank.currentFuel = _lastFuel = Mathf.Min(_tank.tankCapacity, _tank.currentFuel + amount);
	}

	/// <summary>
	/// The distance counts on from the current position.
	/// </summary>
	public void ResetDistancePosition()
	{
		_lastPosition = _transf.position;
	}
	#endregion

	#region Cargo
	/// <summary>
	/// Light cargo is loaded onto the vehicle; a trailer is hitched by the vehicle that tows it. Moving the
	/// vehicle to hitch is no drive.
	/// </summary>
	public virtual void AttachCargo(CargoBase cb)
	{
		_cargo = cb;
		ResetDistancePosition();
		if (cb is LightCargo)
		{
			cb.transform.SetParent(_transf, false);
			cb.transform.localPosition = new Vector3(0f, 1.5f, -1.5f);
		}
	}

	/// <summary>
	/// Light cargo is unloaded where the vehicle stands.
	/// </summary>
	public virtual CargoBase DetachCargo()
	{
		CargoBase cb = _cargo;
		_cargo = null;
		if (cb is LightCargo)
			cb.transform.parent = null;
		return cb;
	}
	#endregion

	#region Position
	public virtual Bounds GetBounds()
	{
		return SSTools.CalculateBounds(gameObject);
	}

	/// <summary>
	/// Position and rotation, rounded to two decimals.
	/// </summary>
	public virtual IDictionary SerializeState()
	{
		Dictionary<string, object> d = new Dictionary<string, object>();
		d.Add("pos", Round(_transf.position));
		d.Add("rot", Round(_transf.eulerAngles));
		return d;
	}

	private static float[] Round(Vector3 v)
	{
		return new float[] { (float)System.Math.Round(v.x, 2), (float)System.Math.Round(v.y, 2), (float)System.Math.Round(v.z, 2) };
	}

	public virtual void DeserializeState(IDictionary d)
	{
		if (d == null || !d.Contains("pos"))
			return;
		IList p = d["pos"] as IList;
		IList r = d["rot"] as IList;
		_transf.position = new Vector3(SSTools.ToFloat(p[0]), SSTools.ToFloat(p[1]), SSTools.ToFloat(p[2]));
		_transf.rotation = Quaternion.Euler(SSTools.ToFloat(r[0]), SSTools.ToFloat(r[1]), SSTools.ToFloat(r[2]));
		ResetDistancePosition();
	}

	public virtual void OnMapShift(Vector3 shift)
	{
		_transf.position += shift;
	}

	public virtual void ResetVehiclePosition(Transform location)
	{
		_transf.position = location.position;
		_transf.rotation = location.rotation;
		_drivetrain.velo = 0f;
		ResetDistancePosition();
	}
	#endregion
}
