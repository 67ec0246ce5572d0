/*
 * Builds the menu scene from code: a game data copy, the camera, fading-in music and the managers,
 * then the garage and its sheets, the chassis list and the controls sheet. Each sheet is created
 * inactive with a Back button. The garage's buttons call its own handlers and lead on to controls,
 * and controls lead on to loading. After all explicit wiring, Host.Fill supplies the sheets'
 * remaining widget fields, and only then is the chassis buy/sell button hooked up. Notification
 * and Messages also serve the world scene.
 */
using UnityEngine;

/// <summary>
/// The "menu" scene: the garage with its sheets, the controls sheet, the load and exit sheets, the garage
/// camera and its paths, the music, notifications and the message dialog.
/// </summary>
public static class MenuScene
{
	public static void Build()
	{
		// Creates the renamed game data copy before any sheet exists.
		GameData.Create();
		var camera = new GameObject("Main Camera").AddComponent<Camera>();
		// This position is the start point of both garage camera paths, so it must be set before
		// Path is called.
		camera.transform.position = new Vector3(0, 3, -12);
		var music = new GameObject("Music").AddComponent<AudioSource>();
		music.clip = new AudioClip("menu music");
		music.Play();
		var volume = music.gameObject.AddComponent<TweenVolume>();
		volume.duration = 2;
		// The volume tween plays forward from the start; the load and exit sheets receive this
		// same tween.
		volume.PlayForward();

		var menu = new GameObject("Menu");
		var manager = menu.AddComponent<MenuManager>();
		// Host.Server must already exist, so this scene can only be built after Host.Start has
		// made the server.
		menu.AddComponent<APIManager>().ServerUrl = Host.Server.Url;
		menu.AddComponent<IAPManager>();
		manager.Notification = Notification(menu.transform);
		Messages(menu.transform);

		var garage = Sheet<GarageSheet>(menu, "Garage");
		var chassis = Sheet<ChassisSheet>(menu, "ChassisSheet");
		var controls = Sheet<ControlsSheet>(menu, "Controls");
		var load = Sheet<LoadLevelSheet>(menu, "LoadLevel");
		var exit = Sheet<ExitGameSheet>(menu, "ExitGame");
		load.MenuVolume = exit.MenuVolume = volume;
		// The garage is the sheet the manager shows first.
		manager.FirstSheet = garage;

		garage.LCD = Host.Fill(Host.Child<LCDVehicle>(garage.transform, "LCD"));
		garage.VehiclesSheet = Sheet<MenuSheet>(menu, "Vehicles");
		garage.Upgrades = Sheet<MenuSheet>(menu, "Powertrain");
		garage.Chassis = chassis;
		garage.Wheels = Sheet<WheelsSheet>(menu, "WheelsSheet");
		garage.Paints = Sheet<PaintsSheet>(menu, "PaintsSheet");
		garage.Accessories = Sheet<AccessoriesSheet>(menu, "AccessoriesSheet");
		garage.VehicleSpawnLocation = new GameObject("VehicleSpawn").transform;
		garage.ToWheelsAnim = Path(camera, "ToWheels", new Vector3(4, 1, -3));
		garage.ToAccessoriesAnim = Path(camera, "ToAccessories", new Vector3(-3, 4, 6));
		garage.NextSheet = controls;
		Host.Button(garage.transform, "Vehicles", garage.OnVehicles);
		Host.Button(garage.transform, "Powertrain", garage.OnPowertrain);
		Host.Button(garage.transform, "Chassis", garage.OnChassis);
		Host.Button(garage.transform, "Wheels", garage.OnWheels);
		Host.Button(garage.transform, "Paints", garage.OnPaints);
		Host.Button(garage.transform, "Accessories", garage.OnAccessories);
		Host.Button(garage.transform, "Next", garage.OnNextButton);
		Host.Button(garage.transform, "Exit", () => manager.ActivateSheet(exit, false, 1f));

		chassis.Garage = garage;
		// This is the prefab for one chassis entry in the grid: a Tag plus a child label.
		chassis.MenuItemPrefab = Runtime.Prefab("ChassisItem", item =>
		{
			item.AddComponent<Tag>();
			Host.Child<UILabel>(item.transform, "Label");
		});
		chassis.gameObject.AddComponent<UIPanel>();
		chassis.Grid = Host.Child<UIGrid>(chassis.transform, "Grid");
		// The centring component sits on the grid, which is what Host.Center searches by label
		// text.
		chassis.CoC = chassis.Grid.gameObject.AddComponent<UICenterOnChild>();
		chassis.CenteredColor = Color.green;
		chassis.DefaultColor = Color.white;
		chassis.BuyIAP = Host.Button(chassis.transform, "BuyIAP", chassis.OnBuyIAP).gameObject;
		chassis.Locked = Host.Child(chassis.transform, "Locked");
		chassis.Locked.AddComponent<WidgetHelper>().Widgets = new UIWidget[] { Host.Child<UILabel>(chassis.Locked.transform, "LockedReason") };

		Transform steering = Host.Child(controls.transform, "Steering").transform;
		Transform gearboxes = Host.Child(controls.transform, "Gearboxes").transform;
		// Group 1 holds the steering choices and group 2 the gearbox choices; each option's index,
		// 0 or 1, is stored in its Tag.
		controls.PlayerInput = new[] { Toggle(controls, steering, "Buttons", 0, 1), Toggle(controls, steering, "Wheel", 1, 1) };
		controls.Gearbox = new[] { Toggle(controls, gearboxes, "Automatic", 0, 2), Toggle(controls, gearboxes, "Manual", 1, 2) };
		controls.SelectedColor = Color.green;
		controls.DeSelectedColor = Color.gray;
		controls.StartEngine = new AudioClip("start engine");
		controls.Loadlevel = load;
		Host.Button(controls.transform, "Next", controls.OnNextButton);

		// This runs after all explicit assignments, so those fields are left alone. The BuySellBtn
		// hook below needs the button that Fill supplies.
		foreach (var sheet in menu.GetComponentsInChildren<MenuSheet>())
			Host.Fill(sheet);
		chassis.BuySellBtn.onClick.Add(new EventDelegate(chassis.OnBuySellButton));
	}

	private static T Sheet<T>(GameObject menu, string name) where T : MenuSheet
	{
		// Each sheet is a child of the menu, starts inactive and gets a Back button that calls its
		// OnPrevButton.
		var sheet = Host.Child<T>(menu.transform, name);
		sheet.gameObject.SetActive(false);
		Host.Button(sheet.transform, "Back", sheet.OnPrevButton);
		return sheet;
	}

	private static UIToggle Toggle(ControlsSheet sheet, Transform parent, string name, int value, int groupId)
	{
		var toggle = Host.Child<UIToggle>(parent, name);
		toggle.group = groupId;
		// Example: the Manual toggle gets group 2, Tag value 1 and string Manual, and calls
		// OnGearboxChanged.
		var tag = toggle.gameObject.AddComponent<Tag>();
		tag.IntValue = value;
		tag.StringValue = name;
		toggle.gameObject.AddComponent<WidgetHelper>().Widgets = new UIWidget[] { toggle.gameObject.AddComponent<UILabel>() };
		// The callback choice rests only on groupId: 1 selects player input, and any other value
		// selects the gearbox.
		toggle.onChange.Add(new EventDelegate(groupId == 1 ? (EventDelegate.Callback)sheet.OnPlayerInputChanged : sheet.OnGearboxChanged));
		return toggle;
	}

	private static CameraPathAnimator Path(Camera camera, string name, Vector3 to)
	{
		var path = new GameObject(name).AddComponent<CameraPathAnimator>();
		path.animationObject = camera.transform;
		// The path has two points, where the camera is at this moment and the target, and runs
		// over 1.5 seconds.
		path.points = new[] { camera.transform.position, to };
		path.animationDuration = 1.5f;
		return path;
	}

	/// <summary>
	/// An SSNotification with its label; shared with the world scene.
	/// </summary>
	public static SSNotification Notification(Transform parent)
	{
		var n = Host.Child<SSNotification>(parent, "Notification");
		n.Label = Host.Child<UILabel>(n.transform, "NotificationText");
		// The text label starts hidden.
		n.Label.gameObject.SetActive(false);
		return n;
	}

	/// <summary>
	/// A MessageManager with its dialog; shared with the world scene.
	/// </summary>
	public static MessageManager Messages(Transform parent)
	{
		var m = Host.Child(parent, "Messages").AddComponent<MessageManager>();
		m.Dialog = Host.Child(m.transform, "Dialog");
		m.Title = Host.Child<UILabel>(m.Dialog.transform, "DialogTitle");
		m.Text = Host.Child<UILabel>(m.Dialog.transform, "DialogText");
		// OK and Cancel get no handler here.
		m.OkButton = Host.Button(m.Dialog.transform, "OK", null);
		m.CancelButton = Host.Button(m.Dialog.transform, "Cancel", null);
		return m;
	}
}
