/*
 * Runs the world scene. Each test resets the runtime and may first save a player as JSON. It then
 * drives from the menu into the world and moves the truck with Play.Put, axis values, key presses
 * and button clicks. The checks cover the spawn cell and pose, climate, HUD buttons, GPS routes,
 * fuel, tolls, the ferry, pausing, saving, a lost connection and the quality fallback.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldTests
{
	public WorldTests() => Play.Reset();

	private static VehicleInputManager Vim => Play.GM.VIM;
	private static string Cell => IWPlayer.Instance.Cell.GetKey();

	[Fact]
	public void WorldStartsAtTheDefaultSpawnWithTheChosenSchemeAndFadesIn()
	{
		Play.World();
		Assert.Equal(("Europe.json", "0_0", "0_0 IWSouth"), (IWManager.Instance.MapName, Cell, Play.Data.GetVehicle(0).SpawnCell));
		// With no saved spawn, the truck starts at the south entry, 40 units south of the origin
		// and raised 0.8.
		Assert.Equal(new Vector3(0, 0.8f, -40), Vim.transform.position);
		Assert.True(GameObject.Find("eButtons controls") != null && GameObject.Find("eSteeringWheel") == null);
		// An overlay alpha of 0 means the fade is done. Funds show here without the dollar sign
		// that the menu uses.
		Assert.Equal((0f, "5000"), (OverlayManager.Instance.Alpha, Play.Text("Funds")));
		Assert.True(IWClimate.Instance.CanRain && !IWClimate.Instance.Night && !Vim.Headlights.activeSelf);
	}

	[Fact]
	public void WorldStartsAtTheSavedCellAndSideWithTheSettingsAndTheGamepad()
	{
		// daynight 2 and rain 1 in the settings give night with headlights on, no rain, and a
		// DayLength of 100001.
		Play.Saved("\"daynight\":2,\"rain\":1,", "\"spawn\":\"2_0 IWWest\",\"chassis\":0");
		// Naming a joystick removes the on-screen buttons, and ThrottleAxis then drives the truck
		// east from its west entry.
		Play.World(0, "Pad");
		Assert.Equal("2_0", Cell);
		Assert.Equal((new Vector3(-40, 0.8f, 0), 90f), (Vim.transform.position, (float)Mathf.RoundToInt(Vim.transform.eulerAngles.y)));
		Assert.True(IWClimate.Instance.Night && !IWClimate.Instance.CanRain && Vim.Headlights.activeSelf);
		Assert.Equal(100001f, IWClimate.Instance.DayLength);
		Assert.Null(GameObject.Find("eButtons"));
		Input.SetAxis("ThrottleAxis", 1);
		Play.Frames(30);
		Assert.True(Vim.transform.position.x > -39);
	}

	[Fact]
	public void DrivingMovesTheVehicleCountsDistanceUsesFuelAndShowsSpeed()
	{
		Play.World();
		Input.SetAxis("Vertical", 1);
		Input.SetAxis("Horizontal", 1);
		// 90 frames at 1/30 s are 3 s. In that time TravelDistance should be between 11 and 14,
		// and the heading between 20 and 90.
		Play.Frames(90);
		Assert.InRange(Vim.TravelDistance, 11, 14);
		Assert.InRange(Vim.transform.eulerAngles.y, 20f, 90f);
		// The fuel level must fall below the 300 the truck starts with, and the gauge fill must
		// fall below 0.75.
		Assert.True(Vim.GetFuelConsumed() > 0 && Vim.GetFuelLevel() < 300 && Play.Active<UISprite>("Fuel").fillAmount < 0.75f);
		Assert.Equal("30 km/h", Play.Text("Speed"));
	}

	[Fact]
	public void HudControlsDriveTheVehicle()
	{
		// Owning item 1 with chassis 1 gives the 6x2 Lift, whose liftable axle OperateAxle lowers
		// below.
		Play.Saved("\"items\":[1],", "\"spawn\":\"0_0 IWSouth\",\"chassis\":1");
		Play.World();
		Play.Click("DriverCamera");
		// The driver camera is index 1 and is labelled "2".
		Assert.Equal("2", Play.Text("CameraName"));
		Assert.True(Vim.Cameras[1].GetComponent<Camera>().enabled && Vim.CameraScript is CameraSmoothFollow);
		Play.Click("Headlights");
		Play.Click("HeadlightBeam");
		Assert.Equal(("HIGH", Color.green), (Play.Text("HeadlightBeam"), Play.Active<UIButton>("Headlights").defaultColor));
		Assert.True(Vim.HighBeam.activeSelf);
		Play.Click("Wipers");
		Play.Click("Wipers");
		// Two clicks on Wipers leave the button blue.
		Assert.Equal(Color.blue, Play.Active<UIButton>("Wipers").defaultColor);

		Input.SetAxis("Vertical", 1);
		Play.Frames(60);
		Play.Click("CruiseControl");
		Input.SetAxis("Vertical", 0);
		Play.Frames(30);
		// Cruise control, set after 60 frames of throttle, holds the speed between 5 and 6 once
		// the throttle is released.
		Assert.InRange(Vim.Velocity, 5f, 6f);
		Input.SetAxis("Vertical", -1);
		Play.Frames(1);
		// Full brake input cancels cruise, and the button returns to white.
		Assert.Equal(Color.white, Play.Active<UIButton>("CruiseControl").defaultColor);
		Input.SetAxis("Vertical", 0);
		Play.Click("HandBrake");
		Play.Frames(30);
		Assert.Equal((0f, Color.red), (Vim.Velocity, Play.Active<UIButton>("HandBrake").GetComponent<UILabel>().color));

		Play.Click("OperateAxle");
		Play.Frames(40);
		// Forty frames are enough for the axle to finish lowering, as in the chassis tests.
		Assert.Equal(-1, Vim.GetChassis().GetAxlePosition());

		// While the seat is being adjusted the exit button is hidden. One SeatUp step ends with
		// the camera at a height of 2.55.
		Play.Click("AdjustSeatBtn");
		Assert.Null(GameObject.Find("ExitButton"));
		Play.Click("SeatUp");
		Play.Click("SeatDone");
		Assert.Equal(2.55f, Vim.Cameras[0].transform.localPosition.y, 3);
		Assert.NotNull(GameObject.Find("ExitButton"));

		Input.PressKey(KeyCode.Q);
		Play.Frames(1);
		Input.PressKey(KeyCode.H);
		Play.Frames(1);
		Assert.True(Vim.IndicatorLeft.activeSelf && Vim.Horn.isPlaying);
		Play.Frames(1);
		// The horn stops one frame after the H press.
		Assert.False(Vim.Horn.isPlaying);
	}

	[Fact]
	public void EnteringACellSavesItAndTheFirstRoutesToTheNearestCargoCentre()
	{
		Globals.Beta = true;
		Play.World();
		Assert.Equal(("6km", "from IWSouth to IWNorth"), (Play.Text("RouteDistance"), Play.Arrow("0_0")));
		Play.Put("0_-1", 0, 40, 180);
		// The saved side follows the offset: (0, 40) in 0_-1 is saved as IWNorth, and (40, 0) in
		// -1_-1 as IWEast.
		Assert.Equal(("0_-1 IWNorth", "0_-1"), (Play.Data.GetVehicle(0).SpawnCell, Play.Text("Debug")));
		Play.Put("-1_-1", 40, 0, 270);
		Assert.Equal(("-1_-1 IWEast", "-1_-1 - Harbour"), (Play.Data.GetVehicle(0).SpawnCell, Play.Text("Debug")));
	}

	[Fact]
	public void GpsRoutesToACargoCentreOrToFuelAndFollowsTheRoute()
	{
		Play.World();
		Play.Click("GPS");
		Assert.Equal(new[] { "Nordic Freight", "Harbour Logistics" }, GameObject.Find("Destinations").GetComponentsInChildren<UIButton>().Select(b => b.name));
		Play.Click("Harbour Logistics");
		// Each cell crossed takes 6km off: 12km from 0_0 and 6km from 0_-1. At 0_-2 the distance
		// label is gone and the arrow names the cargo centre.
		Assert.Equal(("12km", "from IWSouth to IWSouth"), (Play.Text("RouteDistance"), Play.Arrow("0_0")));
		Play.Put("0_-1", 0, 40, 180);
		Assert.Equal(("6km", "from IWNorth to IWSouth"), (Play.Text("RouteDistance"), Play.Arrow("0_-1")));
		Play.Put("0_-2", 0, 40, 180);
		Assert.Null(GameObject.Find("RouteDistance"));
		Assert.Equal("cargo centre, coming from IWNorth", Play.Arrow("0_-2"));

		Play.Click("GPS");
		Play.Click("NavigateFuel");
		// Routing to fuel from 0_-2 gives 18km and an arrow that leaves by the north side.
		Assert.Equal(("18km", "leave to IWNorth"), (Play.Text("RouteDistance"), Play.Arrow("0_-2")));
	}

	[Fact]
	public void LightTruckRoutesOnlyToLightCargoCentres()
	{
		Play.World(1);
		// Vehicle 1 starts with an 18km route, and the GPS lists a single destination.
		Assert.Equal("18km", Play.Text("RouteDistance"));
		Play.Click("GPS");
		Assert.Equal("City Parcel", GameObject.Find("Destinations").GetComponentInChildren<UIButton>().name);
		Assert.Single(GameObject.Find("Destinations").GetComponentsInChildren<UIButton>());
	}

	[Fact]
	public void EmptyTankCallsForHelpOnceAndHelpRefuelsOrPutsTheVehicleBackOnTheRoad()
	{
		Play.World();
		Vim.GetComponent<Drivetrain>().fuelTanks[0].currentFuel = 0;
		Play.Frames(5);
		// The dialog appears within 5 frames of the tank being emptied, and OK closes it.
		Assert.Equal("You have no fuel, call for help!", Play.Text("DialogText"));
		Play.Click("OK");
		Assert.Null(GameObject.Find("Dialog"));
		Play.Frames(40);
		Play.Click("HelpAd");
		Play.Frames(40);
		// Ad help gives 20 fuel and returns the truck to the start cell's south entry.
		Assert.Equal((20, new Vector3(0, 0.8f, -40)), (Mathf.RoundToInt(Vim.GetFuelLevel()), Vim.transform.position));

		Play.Put("0_-1", 10, 0, 90);
		Play.Click("HelpButton");
		Play.Frames(40);
		Play.Click("HelpPay");
		Play.Frames(40);
		// Paid help raises fuel from 20 to 40 and takes 100 from the 5000 funds. It moves the
		// truck to (0, 0.8, 40) with a heading of 180.
		Assert.Equal((40, "4900"), (Mathf.RoundToInt(Vim.GetFuelLevel()), Play.Text("Funds")));
		Assert.Equal((new Vector3(0, 0.8f, 40), 180f), (Vim.transform.position, (float)Mathf.RoundToInt(Vim.transform.eulerAngles.y)));
	}

	[Fact]
	public void FuelStationSellsFuelForMoneyOrAnAd()
	{
		Play.World();
		Play.Put("1_0", 0, 0, 90);
		Play.Click("FuelBtn");
		Play.Frames(40);
		Assert.Equal(("Pay $200 for 100 L", "View ad for 50 L free!"), (Play.Text("FuelPay"), Play.Text("FuelAd")));
		Play.Click("FuelPay");
		Play.Frames(3);
		// Paying $200 takes fuel from 300 to 400 and funds from 5000 to 4800. After 100 is
		// removed, the free 50 L from the ad gives 350, and funds stay the same.
		Assert.Equal((400f, "4800"), (Vim.GetFuelLevel(), Play.Text("Funds")));
		Vim.AddFuel(-100);
		Play.Click("FuelBtn");
		Play.Frames(40);
		Play.Click("FuelAd");
		Play.Frames(3);
		Assert.Equal((350f, "4800"), (Vim.GetFuelLevel(), Play.Text("Funds")));
	}

	[Fact]
	public void TollGatesOpenForMoneyOrAnAdAndTheFerryTakesTheTruckToTheOtherMap()
	{
		Play.World();
		Play.Put("2_0", 0, 0, 90);
		Play.Click("TollBtn");
		Play.Frames(40);
		Play.Click("TollPay");
		Play.Frames(3);
		Assert.Equal("4900", Play.Text("Funds"));
		// The toll costs 100, and paying it hides the barrier and the toll button.
		Assert.False(IWManager.Instance.Cells["2_0"].cell.GetComponentInChildren<IWTollGate>().Barrier.activeSelf);
		Assert.Null(GameObject.Find("TollBtn"));

		Play.Put("-1_-1", 20, 0, 270);
		Play.Click("TollBtn");
		Play.Frames(40);
		Play.Click("TollAd");
		Play.Frames(3);
		// The ad option grants a ferry ticket instead of taking funds.
		Assert.True(Play.Data.GetVehicle(0).Ticket);
		Play.Put("-1_-1", -40, 0, 270);
		Play.Frames(40);
		// Driving west in -1_-1 with a ticket lands on SouthAmerica.json in cell -160_0, at (40,
		// 0.8, 0) with a heading of 270, and uses up the ticket.
		Assert.Equal(("SouthAmerica.json", "-160_0"), (IWManager.Instance.MapName, Cell));
		Assert.Equal((new Vector3(40, 0.8f, 0), 270f), (Vim.transform.position, (float)Mathf.RoundToInt(Vim.transform.eulerAngles.y)));
		Assert.False(Play.Data.GetVehicle(0).Ticket);
	}

	[Fact]
	public void EscapePausesBehindTheQuitDialogAndYesSavesAndReturnsToTheMenu()
	{
		Play.World();
		Play.Put("0_-1", 5, 10, 45);
		Host.Run("key Escape");
		// Escape pauses both game time and audio, and QuitNo restores them.
		Assert.Equal(0f, Time.timeScale);
		Assert.True(AudioListener.pause);
		Play.Click("QuitNo");
		Assert.Equal(1f, Time.timeScale);
		Assert.False(AudioListener.pause);
		Host.Run("key Escape");
		Play.Click("HelpButton");
		Play.Frames(40);
		Play.Click("HelpCancel");
		// Opening help from the pause dialog and cancelling it also resumes time and audio.
		Assert.Equal((1f, false), (Time.timeScale, AudioListener.pause));
		Play.Click("ExitButton");
		Play.Click("QuitYes");
		Play.Frames(40);
		Assert.Equal("menu", Runtime.ActiveScene);
		// Quitting saves the cell and side. Entering the world again restores the exact point (5,
		// 0.8, 10) and heading 45, not just the entry.
		Assert.Equal("0_-1 IWNorth", Play.Data.GetVehicle(0).SpawnCell);

		Play.Click("Next");
		Play.Frames(20);
		Play.Click("Next");
		Play.Frames(60);
		Assert.Equal("0_-1", Cell);
		Assert.Equal((new Vector3(5, 0.8f, 10), 45f), (Vim.transform.position, (float)Mathf.RoundToInt(Vim.transform.eulerAngles.y)));

		Play.Click("ExitButton");
		Play.Click("QuitYes");
		Play.Frames(40);
		Play.Click("Next");
		Play.Frames(20);
		Play.Click("Next");
		Play.Frames(2);
		// Escape and QuitYes work as early as 2 frames after entering the world, well before the
		// usual 60.
		Host.Run("key Escape");
		Play.Click("QuitYes");
		Play.Frames(40);
		Assert.Equal("menu", Runtime.ActiveScene);
	}

	[Fact]
	public void QuitAppAndPauseSaveTheGame()
	{
		Play.World();
		Play.Put("1_0", 5, 10, 45);
		// The pause event shows the quit confirmation and saves the cell and side at once. QuitApp
		// later saves again, with fuel at 300 - 10 = 290.
		Runtime.SendToAll("OnApplicationPause", true);
		Assert.True(Play.Active<Transform>("QuitConfirm") != null && PlayerPrefs.GetString("player").Contains("\"spawn\":\"1_0 IWWest\""));
		Vim.AddFuel(-10);
		Play.Click("QuitApp");
		Play.Frames(40);
		Assert.True(Runtime.QuitRequested);
		Assert.Contains("\"fuel\":290", PlayerPrefs.GetString("player"));
	}

	[Fact]
	public void ExpiredSessionRestartsAndNoConnectionOffersRetry()
	{
		Play.World();
		string port = Host.Server.Url.Split(':')[2];
		Host.Server.Dispose();
		Play.Click("HelpButton");
		Play.Frames(40);
		Play.Click("HelpPay");
		Play.Frames(3);
		Assert.Equal("Please check your Internet connection!", Play.Text("DialogText"));
		// The server restarts on the same port and file, so OK can retry the paid help, and funds
		// reach 4900.
		Host.Server = new GameServer(Play.ServerFile, int.Parse(port));
		Play.Click("OK");
		Play.Frames(40);
		Assert.Equal("4900", Play.Text("Funds"));

		// A token the server rejects brings up the session-expired dialog. OK then returns to the
		// menu and clears the token.
		LocalPlayer.Instance().Token = "stale";
		Play.Click("HelpButton");
		Play.Frames(40);
		Play.Click("HelpPay");
		Play.Frames(3);
		Assert.Equal("Your session has expired!\nLet's restart the game.", Play.Text("DialogText"));
		Play.Click("OK");
		Play.Frames(40);
		Assert.Equal(("menu", ""), (Runtime.ActiveScene, LocalPlayer.Instance().Token));
	}

	[Fact]
	public void BetaRainButtonSwitchesRainOnTheGlassAndWipersClearIt()
	{
		Globals.Beta = true;
		Play.World();
		Play.Click("DevCompleteMission");
		Play.Frames(1);
		// With Beta set, this button switches rain on, and drops appear on the glass.
		Assert.True(IWClimate.Instance.Raining && Vim.RainDrops.activeSelf);
		Play.Click("Wipers");
		Play.Frames(1);
		// A single wiper click clears the drops. Two more clicks follow before rain is switched
		// off, after which neither rain nor drops remain.
		Assert.False(Vim.RainDrops.activeSelf);
		Play.Click("Wipers");
		Play.Click("Wipers");
		Play.Click("DevCompleteMission");
		Play.Frames(1);
		Assert.False(IWClimate.Instance.Raining || Vim.RainDrops.activeSelf);
	}

	[Fact]
	public void TrafficRunsUntilALowFrameRateSwitchesToLowQuality()
	{
		Play.World();
		Play.Frames(30);
		Assert.True(TrafficSystem.Instance().CarCount > 0);
		Runtime.FrameTime = 0.1f;
		Play.Frames(35);
		// At 0.1 s per frame, 35 frames run at 10 frames per second. Quality then drops to low:
		// the far clip becomes 125, asset quality becomes 1, and the traffic objects are removed.
		Assert.Equal((Quality.eLow, 125f, 1), (LocalPlayer.Instance().GameQuality, Play.GM.MainCamera.farClipPlane, IWManager.Instance.AssetQuality));
		Assert.Null(GameObject.Find("Traffic"));
		Assert.Null(GameObject.Find("Car(Clone)"));
	}

	[Fact]
	public void SpawnPointIsTheSidesEntryOrTheCellMiddleAndTheOriginShiftMovesTheCells()
	{
		Play.World();
		IWManager iw = IWManager.Instance;
		iw.InitializeSpawn("0_-1", IWDirection.IWWest);
		// The west side of 0_-1 gives (-40, 0, 0) with a heading of 90.
		Assert.Equal((new Vector3(-40, 0, 0), 90f), (iw.SpawnPoint.position, (float)Mathf.RoundToInt(iw.SpawnPoint.eulerAngles.y)));
		iw.InitializeSpawn("0_-1", IWDirection.IWEast);
		// For the east side, the spawn falls at Vector3.zero and not at an entry point.
		Assert.Equal(Vector3.zero, iw.SpawnPoint.position);
		// After SetWorldOrigin(1, -1), cell 0_-1 stands at (-100, 0, 0), the same vector the call
		// returns.
		Assert.Equal(new Vector3(-100, 0, 0), iw.SetWorldOrigin(1, -1));
		Assert.Equal(new Vector3(-100, 0, 0), iw.Cells["0_-1"].cell.transform.position);
	}
}
