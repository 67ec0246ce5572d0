/*
 * Drives the game from text commands. Start resets preferences, replaces any earlier GameServer,
 * builds the game data, registers four scenes by name and loads the first. Run then takes one
 * command line at a time, hands it to Command and reports quitting. Commands find their targets
 * among active objects through Active, Center and Place, and Show prints a text picture of the
 * screen. Fill, Child and Button are the helpers the scene builders use to make objects and wire
 * widgets.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Plays the engine's and the player's part: starts the game server, registers the scenes, loads the menu
/// and runs the commands.
/// </summary>
public static class Host
{
	public static GameServer Server;

	/// <summary>
	/// GameData.Build sets the prefab that the menu and world scenes read when they are built, so
	/// it must run before the first scene loads.
	/// </summary>
	public static void Start(string prefsPath, string serverPath, string firstScene = "menu")
	{
		Runtime.Reset(prefsPath);
		// Disposes any server left from an earlier Start, so calling Start again does not leave
		// two running.
		Server?.Dispose();
		Server = new GameServer(serverPath);
		GameData.Build();
		Runtime.RegisterScene("menu", MenuScene.Build);
		Runtime.RegisterScene("Levelloader", () => new GameObject("LevelLoader").AddComponent<LevelLoader>());
		Runtime.RegisterScene("IW_World", WorldScene.Build);
		Runtime.RegisterScene("Traffic", WorldScene.BuildTraffic);
		SceneManager.LoadScene(firstScene);
	}

	/// <summary>
	/// Runs one command; false once the game has quit or on quit.
	/// </summary>
	public static bool Run(string line)
	{
		// Splitting happens at the first space only, so "axis Horizontal 0.5" gives command axis
		// and argument "Horizontal 0.5". A blank line gives the empty command, which does nothing.
		string[] words = line.Trim().Split(' ', 2);
		string arg = words.Length > 1 ? words[1] : "";
		try
		{
			// A false from Command (the quit command) returns at once, without the quit message
			// below.
			if (!Command(words[0], arg))
				return false;
		}
		catch (Exception e)
		{
			// Any exception, such as a bad number for frames, is printed and the session goes on.
			Console.WriteLine("Exception: " + e);
		}
		if (Runtime.QuitRequested)
			Console.WriteLine("[application quit]");
		return !Runtime.QuitRequested;
	}

	private static bool Command(string command, string arg)
	{
		switch (command)
		{
			case "frames":
				// The loop stops early when a frame requests quit, so "frames 100" may run fewer
				// frames.
				for (int i = int.Parse(arg); i > 0 && !Runtime.QuitRequested; i--)
					Runtime.Frame();
				break;
			case "click":
				var button = Active<UIButton>(arg);
				if (button != null)
					button.OnClick();
				break;
			case "toggle":
				var toggle = Active<UIToggle>(arg);
				// This only switches a toggle on; no command switches one off.
				if (toggle != null)
					toggle.value = true;
				break;
			case "center":
				Center(arg);
				break;
			case "key":
				// Enum.Parse takes the KeyCode name as written; the one frame after the press lets
				// the game see it.
				Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg));
				Runtime.Frame();
				break;
			case "axis":
				string[] a = arg.Split(' ');
				Input.SetAxis(a[0], float.Parse(a[1], CultureInfo.InvariantCulture));
				break;
			case "joystick":
				// "none" clears the joystick list; any other text becomes the name of the single
				// joystick.
				Input.JoystickNames = arg == "none" ? new string[0] : new[] { arg };
				break;
			case "pause":
			case "resume":
				// One message covers both commands: true for pause, false for resume.
				Runtime.SendToAll("OnApplicationPause", command == "pause");
				break;
			case "frametime":
				Runtime.FrameTime = float.Parse(arg, CultureInfo.InvariantCulture);
				break;
			case "place":
				Place(arg);
				break;
			case "show":
				Console.Write(Show());
				break;
			case "quit":
				return false;
			case "":
				break;
			default:
				Console.WriteLine("unknown command: " + command);
				break;
		}
		return true;
	}

	private static T Active<T>(string name) where T : Component
	{
		// FindObjectsOfType skips inactive objects, so a hidden button is not found; with
		// duplicate names, the first one returned wins.
		T found = UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.name == name);
		if (found == null)
			Console.WriteLine("no active " + typeof(T).Name + " named " + name);
		return found;
	}

	private static void Center(string text)
	{
		// Searches the direct children of each centring grid for one whose label, on the child
		// itself or below it, shows exactly the text. The first match is centred.
		foreach (var coc in UnityEngine.Object.FindObjectsOfType<UICenterOnChild>())
			foreach (Transform item in coc.transform)
				if (item.GetComponentInChildren<UILabel>()?.text == text)
				{
					coc.CenterOn(item);
					return;
				}
		Console.WriteLine("no item " + text);
	}

	/// <summary>
	/// Moves the player's vehicle to the middle of a cell.
	/// </summary>
	private static void Place(string cell)
	{
		IWCellData data;
		if (IWPlayer.Instance == null || !IWManager.Instance.Cells.TryGetValue(cell, out data))
		{
			Console.WriteLine("no vehicle or no cell " + cell);
			return;
		}
		var vim = IWPlayer.Instance.GetComponent<VehicleInputManager>();
		var spot = new GameObject("place").transform;
		// The vehicle lands 0.8 above the cell's centre and keeps its current heading; the
		// temporary transform is destroyed as soon as the reset has used it.
		spot.position = data.cell.transform.position + Vector3.up * 0.8f;
		spot.rotation = vim.transform.rotation;
		vim.ResetVehiclePosition(spot);
		UnityEngine.Object.DestroyImmediate(spot.gameObject);
	}

	/// <summary>
	/// The screen: scene, funds, cameras, every active label by object name with its text.
	/// </summary>
	public static string Show()
	{
		var s = new StringBuilder("--- scene " + Runtime.ActiveScene + ", funds $" + LocalPlayer.Instance().Funds + "\n");
		foreach (var camera in UnityEngine.Object.FindObjectsOfType<Camera>())
			if (camera.enabled)
				s.Append("  camera " + camera.name + " at " + camera.transform.position + "\n");
		if (IWPlayer.Instance != null && IWPlayer.Instance.Cell != null)
		{
			var vim = IWPlayer.Instance.GetComponent<VehicleInputManager>();
			// The heading is the yaw rounded to a whole degree, so 89.6 gives 90. Fuel has one
			// decimal with a dot in any locale.
			s.Append("  vehicle in cell " + IWPlayer.Instance.Cell.GetKey() + " at " + vim.transform.position + ", heading " + Mathf.RoundToInt(vim.transform.eulerAngles.y)
				+ ", fuel " + vim.GetFuelLevel().ToString("F1", CultureInfo.InvariantCulture) + " L, " + vim.TravelDistance + " m driven, on:");
			foreach (var part in new[] { vim.Headlights, vim.HighBeam, vim.IndicatorLeft, vim.IndicatorRight, vim.RainDrops })
				if (part.activeSelf)
					s.Append(" " + part.name);
			s.Append(vim.Horn.isPlaying ? " Horn\n" : "\n");
			// The axle position is printed only for a chassis with a liftable axle, which among
			// the game data's chassis is the 6x2 Lift.
			if (vim.GetChassis().Axles.Any(a => a.Liftable))
				s.Append("  axle position " + vim.GetChassis().GetAxlePosition() + "\n");
		}
		if (TrafficSystem.Instance() != null)
			s.Append("  traffic cars " + TrafficSystem.Instance().CarCount + "\n");
		s.Append("  buttons:");
		foreach (var button in UnityEngine.Object.FindObjectsOfType<UIButton>())
			s.Append(" " + button.name);
		s.Append("\n");
		foreach (var label in UnityEngine.Object.FindObjectsOfType<UILabel>())
			if (label.text.Length > 0)
				s.Append("  " + label.name + ": " + label.text.Replace("\n", " / ") + "\n");
		return s.ToString();
	}

	#region Scene building
	/// <summary>
	/// Fills a script's empty widget fields (labels, buttons, toggles, sprites, object holders) with a child
	/// object named after the field; a button gets a label of its own.
	/// </summary>
	public static T Fill<T>(T script) where T : Component
	{
		foreach (FieldInfo f in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			Type t = f.FieldType;
			// A public instance field is filled only when it is null and is a GameObject, a
			// UIWidget or UIButton kind, or exactly UIToggle. Fields set beforehand are kept, so a
			// second call changes nothing.
			if (f.GetValue(script) != null || !(t == typeof(GameObject) || typeof(UIWidget).IsAssignableFrom(t) || typeof(UIButton).IsAssignableFrom(t) || t == typeof(UIToggle)))
				continue;
			var go = Child(script.transform, f.Name);
			if (t == typeof(GameObject))
			{
				f.SetValue(script, go);
				continue;
			}
			// The added component is of the field's own type, so a UILabel field gets a UILabel.
			f.SetValue(script, go.AddComponent(t));
			// The exact type check means only plain UIButton fields get a label, matching what
			// Button gives.
			if (t == typeof(UIButton))
				go.AddComponent<UILabel>();
		}
		return script;
	}

	public static GameObject Child(Transform parent, string name)
	{
		var go = new GameObject(name);
		// Passing false keeps the new object at local position zero under the parent, so callers'
		// later localPosition values are relative to it.
		go.transform.SetParent(parent, false);
		return go;
	}

	public static T Child<T>(Transform parent, string name) where T : Component => Child(parent, name).AddComponent<T>();

	/// <summary>
	/// A button with a label reading its name, calling onClick.
	/// </summary>
	public static UIButton Button(Transform parent, string name, EventDelegate.Callback onClick)
	{
		var button = Child<UIButton>(parent, name);
		button.gameObject.AddComponent<UILabel>();
		// A null onClick leaves the button without a handler, as the dialog and quit buttons are
		// built.
		if (onClick != null)
			button.onClick.Add(new EventDelegate(onClick));
		return button;
	}
	#endregion
}
