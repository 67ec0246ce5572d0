/*
 * Holds a chassis's axle layout and applies it to the parent Axles component. Show activates the
 * chassis and rebuilds axles: entry 0 becomes the rear axle and each later entry an extra axle
 * cloned from rear-axle tuning, with liftable ones starting raised at zero travel and no steering.
 * RiseAxle, LowerAxle and SwitchAxle only set a pending action, which Update carries out over
 * about one second; they do nothing until Show has found a liftable axle. Owned reads and writes
 * ownership through LocalPlayer.
 */
using UnityEngine;

[System.Serializable]
public class ChassisAxleData
{
	public Wheel	LeftWheel;
	public Wheel	RightWheel;
	public bool		Powered;
	public bool		Liftable;
	public float	SteeringAngle;
}

public class ChassisProperties : MonoBehaviour {

	public int ID = -1;
	public string Name;
	public string IAPId;
	public int Price;
	public int UnlockValue = 0;
	public Transform TowConnection;

	private LocalPlayer		_local;
	/// <summary>
	/// Pending action: 1 raise, -1 lower, 0 none.
	/// </summary>
	private int				_axleAction=0;
	private float			_nextActionTime=0;
	/// <summary>
	/// Last finished action; starting at 1 treats liftable axles as raised before any move.
	/// </summary>
	private int				_lastAxleAction = 1;
	private Axles			_axles;
	private CarDynamics		_dynamics;
	private SoundController	_soundctrl;

	private bool			_hasLiftableAxle=false;

	[SerializeField, HideInInspector] public ChassisAxleData[]	Axles;
	
	public void RiseAxle()
	{
		if(!_hasLiftableAxle)
			return;
		
		_axleAction = 1;
	}
	public void LowerAxle()
	{
		if(!_hasLiftableAxle)
			return;
		
		_axleAction = -1;
	}
	
	public void SwitchAxle()
	{
		if(!_hasLiftableAxle)
			return;
		
		// Reverses a pending action, or else acts opposite to the last finished one.
		if(_axleAction == 1)
			_axleAction = -1;
		else if(_axleAction == -1)
			_axleAction = 1;
		else
		{
			if(_lastAxleAction == 1)
				_axleAction = -1;
			else
				_axleAction = 1;
		}
	}
	
	public int GetAxlePosition()
	{
		// Reports the pending target, so callers see where the axle is heading.
		if(_axleAction != 0)
			return _axleAction;
		return _lastAxleAction;
	}

	#region MonoBehaviour functions

	// Use this for initialization
	public void Awake ()
	{
		_dynamics = GetComponentInParent<CarDynamics>();
		_axles = GetComponentInParent<Axles>();
		_soundctrl = GetComponentInParent<SoundController>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(_axleAction != 0 && _nextActionTime < Time.time)
		{
			// The action ends after every liftable axle has had this frame's move.
			bool done = false;
			// Starts at 1 because entry 0 is the rear axle; Axles[i] maps to otherAxles[i-1].
			for(int i=1; i<Axles.Length; ++i)
			{
				if(!Axles[i].Liftable)
					continue;
				
				// Lowering aims at the rear axle's travel, raising at zero, stepping by that
				// travel per second, so a full move takes about one second.
				_axles.otherAxles[i-1].suspensionTravel = Mathf.MoveTowards(_axles.otherAxles[i-1].suspensionTravel, _axleAction<0 ? _axles.rearAxle.suspensionTravel : 0, Time.deltaTime*_axles.rearAxle.suspensionTravel);
				
				if((_axleAction < 0 && _axles.otherAxles[i-1].suspensionTravel == _axles.rearAxle.suspensionTravel) || 
					(_axleAction > 0 && _axles.otherAxles[i-1].suspensionTravel == 0f))
				{
					_lastAxleAction = _axleAction;
					if(_axleAction == -1)
					{
						// A lowered axle gets 0.05 extra travel and its steering back; a raised
						// axle steers 0.
						_axles.otherAxles[i-1].suspensionTravel += 0.05f;
						_axles.otherAxles[i-1].maxSteeringAngle = Axles[i].SteeringAngle;
					}
					else
						_axles.otherAxles[i-1].maxSteeringAngle = 0;
					// Set when any one liftable axle reaches its target, which ends the action for
					// all.
					done = true;
				}
			}
			if(done)
				_axleAction = 0;
			_dynamics.SetWheelsParams();
		}
	}

	public bool IsLiftableAxle()
	{
		return _hasLiftableAxle;
	}

	public void Show(bool show)
	{
		// Returns if already in that state, so axles are rebuilt only when the chassis is newly
		// shown.
		if(gameObject.activeSelf == show)
			return;
		gameObject.SetActive(show);
		
		if(show && Axles != null && Axles.Length > 0)
		{
			ChassisAxleData axle = Axles[0];

			_axles.rearAxle.leftWheel = axle.LeftWheel;
			_axles.rearAxle.rightWheel = axle.RightWheel;
			_axles.rearAxle.powered = axle.Powered;
			_axles.rearAxle.suspensionRate = _axles.frontAxle.suspensionRate;

			if(Axles.Length > 1)
			{
				// Replaces any previous extra axles with a fresh array.
				_axles.otherAxles = new Axle[Axles.Length-1];
				
				//create axles
				for(int i=1; i<Axles.Length; ++i)
				{
					Axle newaxle = new Axle();

					newaxle.antiRollBarRate= _axles.rearAxle.antiRollBarRate;
				    newaxle.brakeFrictionTorque= _axles.rearAxle.brakeFrictionTorque;
				    newaxle.bumpRate= _axles.rearAxle.bumpRate;
				    newaxle.camber= _axles.rearAxle.camber;
				    newaxle.caster= _axles.rearAxle.caster;
				    newaxle.deltaCamber= _axles.rearAxle.deltaCamber;
				    newaxle.fastBumpFactor= _axles.rearAxle.fastBumpFactor;
				    newaxle.fastReboundFactor= _axles.rearAxle.fastReboundFactor;
				    newaxle.forwardGripFactor= _axles.rearAxle.forwardGripFactor;
				    newaxle.handbrakeFrictionTorque= _axles.rearAxle.handbrakeFrictionTorque;
				    newaxle.oldCamber= _axles.rearAxle.oldCamber;
				    newaxle.optimalTiresPressure= _axles.rearAxle.optimalTiresPressure;
				    newaxle.reboundRate= _axles.rearAxle.reboundRate;
				    newaxle.sidewaysGripFactor= _axles.rearAxle.sidewaysGripFactor;
				    newaxle.suspensionRate= _axles.rearAxle.suspensionRate;
				    newaxle.tires= _axles.rearAxle.tires;
				    newaxle.tiresPressure= _axles.rearAxle.tiresPressure;

					if(Axles[i].Liftable)
					{
						_hasLiftableAxle = true;
						newaxle.suspensionTravel = 0;
						newaxle.maxSteeringAngle = 0;
					}
					else
					{
						newaxle.suspensionTravel= _axles.rearAxle.suspensionTravel;
						newaxle.maxSteeringAngle = Axles[i].SteeringAngle;
					}

					newaxle.leftWheel = Axles[i].LeftWheel;
					newaxle.rightWheel = Axles[i].RightWheel;
					newaxle.powered = Axles[i].Powered;
					// Overrides the rear-axle suspension rate copied above with the front axle's.
					newaxle.suspensionRate = _axles.frontAxle.suspensionRate;

					_axles.otherAxles[i-1] = newaxle;
				}
			}
			else
				_axles.otherAxles = new Axle[0];

			_axles.SetWheels();
			_dynamics.SetWheelsParams();
			_dynamics.SetTiresType();
			_soundctrl.UpdateWheels();	
		}
	}
#endregion
	#region Properties
	public bool Owned
	{
		get
		{
			if(_local == null)
				_local = LocalPlayer.Instance();
			// ID 0 is always owned; other IDs are checked in the local player's items.
			return ID == 0 || _local.IsItem(ID);
		}
		set
		{
			if(_local == null)
				_local = LocalPlayer.Instance();
			// Only positive IDs change the inventory, so ID 0 and the default -1 are left alone.
			if(ID > 0)
			{
				if(value)
					_local.AddItem(ID);
				else
					_local.RemoveItem(ID);
			}
		}		
	}
	#endregion
}
