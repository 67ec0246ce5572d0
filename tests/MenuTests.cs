/*
 * Drives the menu scene from end to end. Each test resets the runtime and starts the game with its
 * host and server, then clicks named buttons, runs host commands and advances frames. It then
 * checks label texts, the single active sheet and the saved player. Frame waits after a click give
 * a sheet time to fade in, because a click made during the fade is ignored.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class MenuTests
{
	public MenuTests()
	{
		Play.Reset();
		Play.Start();
	}

	/// <summary>
	/// Single throws unless the scene holds exactly one vehicle input manager.
	/// </summary>
	private static VehicleInputManager Truck => Object.FindObjectsOfType<VehicleInputManager>().Single();

	private static void OpenChassis()
	{
		Play.Click("Chassis");
		Play.Frames(20);
	}

	[Fact]
	public void GarageShowsTheVehicleWithItsHandbrakeOn()
	{
		Assert.Equal(new[] { "Hauler", "568HP @ 1900RPM", "2400Nm @ 1400RPM", "10 gears", "0 jobs", "0 km" },
			new[] { "VehicleName", "EnginePower", "Property1", "Property2", "Property3", "Mileage" }.Select(Play.Text));
		// In the garage the truck holds the handbrake fully on, and its input manager stays
		// disabled.
		Assert.Equal(1f, Truck.GetComponent<Drivetrain>().handbrake);
		Assert.False(Truck.enabled || GameObject.Find("Beacon") != null);
		Assert.Equal("$5000", Play.Text("Funds"));
	}

	[Fact]
	public void GarageOpensItsSheetsAndPlaysTheCameraPaths()
	{
		var camera = GameObject.Find("Main Camera").transform;
		foreach (var sheet in new[] { "Vehicles", "Powertrain", "Chassis", "Wheels", "Paints", "Accessories" })
		{
			Play.Click(sheet);
			Play.Frames(50);
			Assert.StartsWith(sheet, Object.FindObjectsOfType<MenuSheet>().Single().name);
			// Camera end positions are checked only for Wheels and Accessories, after 50 frames.
			if (sheet == "Wheels") Assert.Equal(new Vector3(4, 1, -3), camera.position);
			if (sheet == "Accessories") Assert.Equal(new Vector3(-3, 4, 6), camera.position);
			Play.Click("Back");
			Play.Frames(20);
		}
	}

	[Fact]
	public void ChassisSheetListsTheChassisPreviewsThemAndTellsWhyOneIsLocked()
	{
		OpenChassis();
		Assert.Equal(new[] { "8x4 Heavy", "4x2", "6x2 Lift", "6x4" }, GameObject.Find("Grid").GetComponentsInChildren<UILabel>().Select(l => l.text));
		Assert.Equal("Owned", Play.Text("BuySellBtn"));
		// Centering a chassis shows its preview and updates the button and price. ActiveChassis
		// stays 0 until the chassis is bought.
		Host.Run("center 6x2 Lift");
		Assert.Equal(("Buy", "$2500"), (Play.Text("BuySellBtn"), Play.Text("ItemPrice")));
		Assert.True(Play.Active<UIButton>("BuySellBtn").isEnabled && GameObject.Find("Chassis 6x2 Lift").activeSelf);
		Assert.Equal(0, Play.Data.GetVehicle(0).ActiveChassis);
		Host.Run("center 6x4");
		// The 6x4 needs 3 jobs and $9000. Once the jobs are met and funds are 1000, only the
		// shortfall shows: 9000 - 1000 = $8000.
		Assert.Equal("3 jobs, $9000", Play.Text("LockedReason"));
		Assert.False(Play.Active<UIButton>("BuySellBtn").isEnabled);
		Play.Data.GetVehicle(0).Jobs = 3;
		LocalPlayer.Instance().Funds = 1000;
		Host.Run("center 6x4");
		Assert.Equal("$8000 needed", Play.Text("LockedReason"));
		Host.Run("center 8x4 Heavy");
		Assert.Equal("Heavy 8x4 chassis, ready for any job", Play.Text("LockedReason"));
		// Active throws when no active object has this name, so this line checks that the in-app
		// purchase button is shown for the 8x4 Heavy.
		Play.Active<UIButton>("BuyIAP");
	}

	[Fact]
	public void BuyingAChassisGoesThroughTheServer()
	{
		OpenChassis();
		Host.Run("center 6x2 Lift");
		Play.Click("BuySellBtn");
		Play.Frames(2);
		// Funds fall from $5000 to $2500, the chassis becomes item 1 and the active chassis, and
		// "chassis":1 is written to the saved player.
		Assert.Equal(("Owned", "$2500", "You bought '6x2 Lift'"), (Play.Text("BuySellBtn"), Play.Text("Funds"), Play.Text("NotificationText")));
		Assert.True(LocalPlayer.Instance().IsItem(1));
		Assert.Equal(1, Play.Data.GetVehicle(0).ActiveChassis);
		Assert.Contains("\"chassis\":1", PlayerPrefs.GetString("player"));

		Play.Data.GetVehicle(0).Jobs = 3;
		// Raising only the local Funds value does not make the server accept the 6x4 purchase.
		LocalPlayer.Instance().Funds = 100000;
		Host.Run("center 6x4");
		Play.Click("BuySellBtn");
		Play.Frames(100);
		Assert.Equal("Not enough funds!", Play.Text("NotificationText"));
		Assert.False(LocalPlayer.Instance().IsItem(2));
	}

	[Fact]
	public void InAppPurchaseIsRefusedUnlessTheStoreWasPaid()
	{
		OpenChassis();
		Host.Run("center 8x4 Heavy");
		Play.Click("BuyIAP");
		Play.Frames(2);
		Assert.Equal("The purchase was not completed!", Play.Text("NotificationText"));
		Assert.False(LocalPlayer.Instance().IsItem(3));

		// PayNextPurchase lets the next store purchase succeed, so the same click now grants item
		// 3.
		Store.PayNextPurchase();
		Play.Click("BuyIAP");
		Play.Frames(2);
		Assert.True(LocalPlayer.Instance().IsItem(3));
		Assert.Equal("Owned", Play.Text("BuySellBtn"));
	}

	[Fact]
	public void LeavingWithAnotherChassisWarnsOfTheJobThatTheTrailerHolds()
	{
		LocalPlayer.Instance().AddItem(1);
		var state = Play.Data.GetVehicle(0).State;
		// A trailer entry in the vehicle state is what makes Back raise the warning when another
		// chassis is centered.
		state["trailer"] = new Dictionary<string, object>();
		OpenChassis();
		Host.Run("center 6x2 Lift");
		Play.Click("Back");
		Assert.Equal("Warning!", Play.Text("DialogTitle"));
		Play.Click("Cancel");
		Assert.Equal(0, Play.Data.GetVehicle(0).ActiveChassis);
		// After Cancel the active chassis is still 0, and a second Back reaches the garage with no
		// dialog.
		Play.Click("Back");
		Play.Frames(20);
		Assert.Equal("Garage", Object.FindObjectsOfType<MenuSheet>().Single().name);

		OpenChassis();
		Host.Run("center 6x2 Lift");
		Play.Click("Back");
		Play.Click("OK");
		// OK removes the trailer entry from both the live state and the saved player.
		Assert.False(state.Contains("trailer"));
		Assert.DoesNotContain("trailer", PlayerPrefs.GetString("player"));
		Assert.Equal("Garage", Object.FindObjectsOfType<MenuSheet>().Single().name);
	}

	[Fact]
	public void ControlsSheetMarksAndSavesTheSchemeAndStartsTheWorld()
	{
		Runtime.RegisterScene("IW_World", () => new GameObject("World"));
		Play.Click("Next");
		Play.Frames(20);
		UIToggle buttons = Play.Active<UIToggle>("Buttons"), manual = Play.Active<UIToggle>("Manual");
		Assert.True(buttons.value && Play.Active<UIToggle>("Automatic").value);
		Assert.Equal(("Buttons", "Automatic"), (Play.Text("SteeringLbl"), Play.Text("GearboxLbl")));

		Play.Click("Back");
		Play.Frames(20);
		// Setting Manual while the controls sheet is closed leaves the saved gearbox as it was,
		// and the toggle is off again when the sheet reopens.
		manual.value = true;
		Assert.Equal(GearboxType.eAutomatic, LocalPlayer.Instance().Gearbox);
		Play.Click("Next");
		Play.Frames(20);
		Assert.False(manual.value);

		Host.Run("toggle Wheel");
		Host.Run("toggle Manual");
		Assert.Equal(("Wheel", "Manual"), (Play.Text("SteeringLbl"), Play.Text("GearboxLbl")));
		Assert.False(buttons.value);
		// The scheme that is not chosen has its label shown in gray.
		Assert.Equal(Color.gray, buttons.GetComponent<UILabel>().color);
		Play.Click("Next");
		Assert.Equal("start engine", GameObject.Find("NGUI Sound").GetComponent<AudioSource>().clip.name);
		Assert.Equal("IW_World", Globals.NextLevelName);
		// The world scene registered at the start becomes active within 3 frames of the last Next.
		Play.Frames(3);
		Assert.Equal("IW_World", Runtime.ActiveScene);
		Play.ReloadPlayer();
		Assert.Equal((Globals.InputModeType.eSteeringWheel, GearboxType.eManual), (LocalPlayer.Instance().InputMode, LocalPlayer.Instance().Gearbox));
	}

	[Fact]
	public void MenuRefusesAChangeWhileASheetFadesIn()
	{
		Play.Click("Wheels");
		Play.Frames(10);
		Play.Click("Back");
		// Ten frames into the Wheels fade-in, Back is ignored and the Wheels sheet stays.
		Assert.Equal("WheelsSheet", Object.FindObjectsOfType<MenuSheet>().Single().name);
	}

	[Fact]
	public void ExitSheetFadesTheMusicAndQuits()
	{
		var music = GameObject.Find("Music").GetComponent<AudioSource>();
		Play.Frames(60);
		Play.Click("Exit");
		Play.Frames(15);
		// After 15 frames the music is partly faded and no quit has been requested. Twenty frames
		// later the volume is 0 and the quit is requested.
		Assert.InRange(music.volume, 0.3f, 0.7f);
		Assert.False(Runtime.QuitRequested);
		Play.Frames(20);
		Assert.True(Runtime.QuitRequested);
		Assert.Equal(0f, music.volume);
	}

	[Fact]
	public void ApiRepliesCarryTheServersErrorCodeOrHttpErrorWithoutServer()
	{
		var api = Object.FindObjectsOfType<APIManager>().Single();
		APIResponse reply = null;
		var data = new Dictionary<string, object> { { "id", 1 }, { "itemid", 99 } };
		api.SendRequest("/buyitem/", data, r => reply = r);
		Play.Frames(1);
		Assert.Equal(("errNoItem", false), (reply.Error, reply.IsResponseSuccess()));

		// With the server disposed, the reply reads "HTTP Error" and still carries the URL, the
		// context argument and the same data object.
		Host.Server.Dispose();
		api.SendRequest("/buyitem/", data, r => reply = r, "retry");
		Play.Frames(1);
		Assert.Equal(("HTTP Error", "/buyitem/", "retry"), (reply.Error, reply.Request.Url, reply.Context));
		Assert.Same(data, reply.Request.Data);
	}
}
