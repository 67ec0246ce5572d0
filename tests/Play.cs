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
		Runtime.FrameTime = 1f / 30f;
		ReloadPlayer();
	}

	/// <summary>
	/// A fresh game started by the host, with its own game server, in the menu's first frames.
	/// </summary>
	public static void Start()
	{
		Reset();
		Host.Start(PlayerPrefs.FilePath);
		Frames(2);
	}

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
