using UnityEngine;

/// <summary>
/// This is the main entry point when a user wants to customize his/her vehicle.
/// 
/// The main prefab contains the character from the player garage 'Character', along with other effects which represent
/// upgrades or customizations. 
/// 
/// The garage has three cameras in the same location that have different properties. Be sure to adjust them correctly.
/// </summary>
public class GarageSheet : CTSMenuSheet {

	/// <summary>
	/// The label that indicates the current fuel level in liters.
	/// </summary>
	public UILabel FuelLevel;
	
	/// <summary>
	/// This is the LCD screen that gives a brief overview of the currently spawned vehicle.
	/// </summary>
	public LCDVehicle LCD;

	/// <summary>
	/// This is the menu sheet that shows the different vehicles that a player can inspect/select. 
	/// </summary>
	public MenuSheet VehiclesSheet;
	
	/// <summary>
	/// This is the menu sheet that allows user to upgrade his/her engine.
	/// </summary>
	public MenuSheet Upgrades;
	
	/// <summary>
	/// This is the menu sheet that allows users to configure/buy different chassis for their power plant.
	/// </summary>
	public ChassisSheet Chassis;

	/// <summary>
	/// Menu sheet that allows users to customize their wheels.
	/// </summary>
	public WheelsSheet Wheels;

	/// <summary>
	/// Allows users to paint their vehicle with a variety of different textures.
	/// </summary>
	public PaintsSheet Paints;

	/// <summary>
	/// Allows users to customize the exterior of their vehicle by buying spoilers, bumpers, skirts, etc...
	/// </summary>
	public AccessoriesSheet Accessories;

	/// <summary>
	/// The spawn location of the vehicle, this should be included in the path object as well (for camera movement).
	/// </summary>
	public Transform VehicleSpawnLocation;
	
	/// <summary>
	/// This is the camera path required to move the camera from its original location, all the way to the wheel sheet.
	/// </summary>
	public CameraPathAnimator ToWheelsAnim;

	/// <summary>
	/// This is the camera path required to move the camera from the original location to the accessories sheet.
	/// </summary>
	public CameraPathAnimator ToAccessoriesAnim;
	
	private GameObject _activeVehicle;
	/// <summary>
	/// -1 matches no vehicle, so the first SpawnVehicle call always spawns.
	/// </summary>
	private int _spawnedid = -1;

	/// <summary>
	/// Spawns the vehicle. 
	/// 
	/// If the vehicle is already spawned, it is exitted from the function. 
	/// NOTE: This includes the exterior objects that are associated with the VehicleInputManager.
	/// 
	/// After discarding the old object, the vehicle properties are applied to it, and the 
	/// LCD text is updated as well.
	/// </summary>
	/// <param name="id">Identifier.</param>
	/// <param name="forceRespawn">If set to <c>true</c> force respawn.</param>
	public void SpawnVehicle(int id, bool forceRespawn = false) {
		if (_spawnedid == id && !forceRespawn) {
			return;
		}
		
		if (_activeVehicle) {
			GameObject.DestroyObject(_activeVehicle);
		}
		
		_activeVehicle = null;
		
		var vp = _data.GetVehicle(id);
		
		// The id is recorded even when no properties exist, so repeat calls with the same missing
		// id return early with no vehicle.
		_spawnedid = id; 
		
		if (vp == null) {
			return;
		}
		
		_activeVehicle = GameObject.Instantiate(vp.Prefab, VehicleSpawnLocation.position, VehicleSpawnLocation.rotation) as GameObject;
		
		var vim = _activeVehicle.GetComponent<VehicleInputManager>();
		
		// Disable it for now
		vim.enabled = false;
		
		foreach (var ei in vim.ExteriorObjects) {
			ei.SetActive(false);
		}
		
		// Allow engine stalling
		var dt = _activeVehicle.GetComponent<Drivetrain>();
		dt.canStall = true;

		SetProperties(vp);
		
		// Show our garage vehicle with the handbrake on, and the balanced suspension
		vim.ToggleHandBrake();
		vim.SetBalancedSuspension();
	}
	
	/// <summary>
	/// Called by the event routine. This function is a straight through that shows the vehicles sheet
	/// </summary>
	public void OnVehicles() {
		_manager.ActivateSheet(VehiclesSheet, false, 0.6F);
	}
	
	/// <summary>
	/// Called by the event routine. This function is a straight through that shows the Upgrades sheet.
	/// </summary>
	public void OnPowertrain() {
		_manager.ActivateSheet(Upgrades, false, 0.6F);
	}
	
	/// <summary>
	/// Called by the event routine. Allows users to adjust their chassis.
	/// </summary>
	public void OnChassis() {
		// These handlers assume a vehicle was spawned. A null _activeVehicle throws here.
		Chassis.VIM = _activeVehicle.GetComponent<VehicleInputManager>();

		_manager.ActivateSheet(Chassis, false, 0.6F);
	}
	
	/// <summary>
	/// Called by the event dispatcher. This function allows the user to change the rims of his/her car.
	/// </summary>
	public void OnWheels() {
		Wheels.VIM = _activeVehicle.GetComponent<VehicleInputManager>();

		// The camera path plays only when the manager accepts the sheet change. The sheet fade
		// lasts as long as the path.
		if (_manager.ActivateSheet(Wheels, false, ToWheelsAnim.animationDuration)) {
			ToWheelsAnim.PlayForward();
		}
	}
	
	/// <summary>
	/// Called by the event dispatcher. This function allows the user to change the paint of his/her car.
	/// </summary>
	public void OnPaints() {
		Paints.VIM = _activeVehicle.GetComponent<VehicleInputManager>();

		_manager.ActivateSheet(Paints, false, 1.0F);
	}
	
	/// <summary>
	/// Called by the event dispatcher. This function allows the user to change accessories of his/her car.
	/// </summary>
	public void OnAccessories() {
		Accessories.VIM = _activeVehicle.GetComponent<VehicleInputManager>();

		if (_manager.ActivateSheet(Accessories, false, ToAccessoriesAnim.animationDuration)) {
			ToAccessoriesAnim.PlayForward();
		}
	}

	/// <summary>
	/// Resets the properties of the vehicle. This function will restore all upgrades, paints accessories etc.
	/// </summary>
	public void ResetProperties() {
		var vp = _data.GetVehicle(_spawnedid);
		
		SetProperties(vp);
	}

	/// <summary>
	/// Sets the properties of the vehicle.
	/// </summary>
	/// <param name="vp">Vp.</param>
	private void SetProperties(VehicleProperties vp) {
		if (_activeVehicle == null) {
			return;
		}
		
		if (vp == null) {
			return;
		}
		
		var dt = _activeVehicle.GetComponent<Drivetrain>();
		var vim = _activeVehicle.GetComponent<VehicleInputManager>();

		vim.SetProperties(vp);
		
		LCD.SetVehicle(vp, dt);
	}

	/// <summary>
	/// This function is called when a parent menu sheet has been activated.
	/// </summary>
	public override void OnFadeInStarted() {
		base.OnFadeInStarted();

		// SpawnVehicle already applies properties on a fresh spawn. This applies them again so an
		// unchanged vehicle is refreshed as well.
		SpawnVehicle(_local.VehicleID);
		
		VehicleProperties vp = _data.GetVehicle(_spawnedid);
		
		if (_activeVehicle != null && vp != null) {
			SetProperties(vp);
		}
	}
}
