/*
 * Holds the in-game menu's widgets, wired in the inspector and reached through the static
 * Instance. Awake empties the click lists of the exit, quit-confirm, quit-app, driver-camera and
 * dev-complete buttons so that only handlers added afterwards run, then registers itself.
 */
using UnityEngine;

public class GameMenuHelper : MonoBehaviour {

	public UIWidget				UIBase;
	public UIButton				ExitButton;
	public UIButton				QuitYes;
	public UIButton				QuitNo;
	public UIButton				QuitApp;
	public UIButton				HelpButton;
	public UIButton				DriverCamera;
	public UIButton				DevCompleteMission;
	public GameObject			QuitConfirm;
	public UILabel				CameraName;
	public UIButton				Headlights;	
	public UIButton				GPS;
	public UIButton				Trailer;
	/// <summary>
	/// Inside this class the name Debug means this label, not UnityEngine.Debug.
	/// </summary>
	public UILabel				Debug;
	public JobDestinationUI		JobDest;

	public UIButton				TakeJobBtn;
	public UILabel				RouteDistance;
	public GameObject			FundsParent;
	public UILabel				Funds;
	public UISprite				Fuel;
	public GameObject			FuelParent;
	public UIButton				FuelBtn;

	public BuyFuelUI			BuyFuel;
	public SimpleGPSUI			SimpleGPS;
	public HelpUI				Help;
	public RewardUI				Reward;

	public GameObject			Network;
	public UIButton				CruiseControl;
	public UIButton				Wipers;
	public UIButton				HeadlightBeam;

	public UIButton				TollBtn;
	public TollUI				Toll;
	public UIButton				DitchCargo;

	public UILabel				Speed;

	public UIButton				HandBrake;
	public GameObject			HandBrakeParent;

	public UIButton				OperateAxle;
	public GameObject			OperateAxleParent;

	public UIButton				AdjustSeatBtn;
	public AdjustSeatUI			AdjustSeat;

	/// <summary>
	/// Null until Awake runs; the last Awake wins.
	/// </summary>
	private static GameMenuHelper	_instance;

	#region Unity
	void Awake()
	{
		ExitButton.onClick.Clear();
		QuitNo.onClick.Clear();
		QuitYes.onClick.Clear();
		QuitApp.onClick.Clear();
		DriverCamera.onClick.Clear();
		DevCompleteMission.onClick.Clear();

		_instance = this;
	}
	#endregion

	public static GameMenuHelper Instance {
		get { return _instance; }
	}
}
