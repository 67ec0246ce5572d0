using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Test helpers: a fresh engine and player, frames, objects.
/// </summary>
static class Play
{
	public static void Reset()
	{
		Runtime.Reset(Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json"));
		ServerFile = PlayerPrefs.FilePath.Replace("prefs-", "server-");
		Runtime.FrameTime = 1f / 30f;
		Globals.Beta = false;
		ReloadPlayer();
		while (!Directory.Exists("Assets"))
			Directory.SetCurrentDirectory("..");
	}

	/// <summary>
	/// The game server's file of this test, beside its prefs file.
	/// </summary>
	public static string ServerFile;

	/// <summary>
	/// The game started by the host, with its own game server, in the menu's first frames.
	/// </summary>
	public static void Start()
	{
		Host.Start(PlayerPrefs.FilePath, ServerFile);
		Frames(2);
	}

	/// <summary>
	/// Starts the game and drives from the menu into the world with the vehicle, a gamepad if named.
	/// </summary>
	public static void World(int vehicle = 0, params string[] joystick)
	{
		Start();
		LocalPlayer.Instance().VehicleID = vehicle;
		Input.JoystickNames = joystick;
		Click("Next");
		Frames(20);
		Click("Next");
		Frames(60);
	}

	public static CTSGameManager GM => (CTSGameManager)GameManager.Instance();

	/// <summary>
	/// Saves a player: its settings and vehicle 0's fields, as a JSON text.
	/// </summary>
	public static void Saved(string settings, string vehicle)
	{
		PlayerPrefs.SetString("player", "{" + settings + "\"vehicles\":{\"0\":{\"state\":{},\"map\":\"Europe.json\",\"fuel\":300,\"mileage\":0,\"jobs\":0,\"ticket\":false,\"snow\":false,\"outside\":true," + vehicle + "}}}");
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Puts the player's vehicle at a point of a cell with a heading, for two frames.
	/// </summary>
	public static void Put(string cell, float x, float z, float heading) => PutAt(IWManager.Instance.Cells[cell].cell.transform.position + new Vector3(x, 0.8f, z), heading);

	public static void PutAt(Vector3 position, float heading)
	{
		var spot = new GameObject("spot").transform;
		spot.position = position;
		spot.rotation = Quaternion.Euler(0, heading, 0);
		GM.VIM.ResetVehiclePosition(spot);
		UnityEngine.Object.DestroyImmediate(spot.gameObject);
		Frames(2);
	}

	public static string Arrow(string cell) => IWManager.Instance.Cells[cell].cell.Arrow.gameObject.activeSelf ? IWManager.Instance.Cells[cell].cell.Arrow.text : null;

	public static void Click(string name) => Active<UIButton>(name).OnClick();

	public static T Active<T>(string name) where T : Component => Array.Find(UnityEngine.Object.FindObjectsOfType<T>(), c => c.name == name) ?? throw new Exception("no active " + name);

	public static string Text(string label) => Active<UILabel>(label).text;

	public static GameDataProperties Data => GameObject.Find("_GameData_").GetComponent<GameDataProperties>();

	/// <summary>
	/// Forgets the loaded player, so the next LocalPlayer.Instance() reads the saved one.
	/// </summary>
	public static void ReloadPlayer()
	{
		PlayerPrefs.FilePath = PlayerPrefs.FilePath;
		typeof(LocalPlayer).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}

	public static void Frames(int n)
	{
		for (int i = 0; i < n; i++) Runtime.Frame();
		Assert.Empty(Runtime.Errors);
	}

	public static T Add<T>(string name) where T : Component => new GameObject(name).AddComponent<T>();

	public static TorqueCurveData[] Curve(params int[] rpmTorque)
	{
		var curve = new TorqueCurveData[rpmTorque.Length / 2];
		for (int i = 0; i < curve.Length; i++) curve[i] = new TorqueCurveData { rpm = rpmTorque[2 * i], torque = rpmTorque[2 * i + 1] };
		return curve;
	}
}
