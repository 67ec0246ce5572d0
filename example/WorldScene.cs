/*
 * Builds the world scene and the traffic level from code. Build makes the UI helpers, a
 * notification and message dialog, the HUD, one input scheme per input mode, the world, climate
 * and minimap. Last comes the game manager, which receives the schemes, the notification, the game
 * data prefab, camera, light, test vehicle and a light cargo prefab. Hud wires the HUD and its
 * dialogs, using Dialog for those in HelpUI's pattern. BuildTraffic makes the traffic system with
 * a car prefab that has nothing added.
 */
using UnityEngine;

/// <summary>
/// The "IW_World" scene: the game manager with its server client and frame counter, the HUD with its
/// dialogs, a steering scheme for each input mode, the world, climate and minimap, fade, UI focus, camera
/// and light; and the "Traffic" level.
/// </summary>
public static class WorldScene
{
	/// <summary>
	/// The scene's LocalTestVehicle, played when the world starts without the menu.
	/// </summary>
	public static int TestVehicle;

	public static void Build()
	{
		new GameObject("UIHelper").AddComponent<UIHelper>();
		new GameObject("Overlay").AddComponent<OverlayManager>();
		Transform ui = new GameObject("UI").transform;
		var notification = MenuScene.Notification(ui);
		MenuScene.Messages(ui);
		var hud = Hud(ui);

		// There are two schemes, indexed 0 and 1, each named by casting its index to
		// Globals.InputModeType. Each scheme's controls child starts hidden, and the array goes to
		// the game manager in the same order.
		var schemes = new PlayerInput[2];
		for (int i = 0; i < schemes.Length; i++)
		{
			schemes[i] = new GameObject(((Globals.InputModeType)i).ToString()).AddComponent<PlayerInput>();
			schemes[i].Controls = Host.Child(schemes[i].transform, schemes[i].name + " controls");
			schemes[i].Controls.SetActive(false);
		}

		new GameObject("World").AddComponent<IWManager>();
		new GameObject("Climate").AddComponent<IWClimate>();
		var minimap = new GameObject("Minimap").AddComponent<IWMinimap>();
		minimap.Map = Host.Child(minimap.transform, "Map");
		// The map child starts hidden.
		minimap.Map.SetActive(false);

		var go = new GameObject("GameManager");
		// As in the menu, Host.Server must exist before this scene is built.
		go.AddComponent<APIManager>().ServerUrl = Host.Server.Url;
		go.AddComponent<PerformanceStats>().StatsLabel = Host.Child<UILabel>(ui, "FPS");
		var gm = go.AddComponent<CTSGameManager>();
		gm.PlayerInput = schemes;
		gm.Notification = notification;
		gm.TrafficLevel = "Traffic";
		// The manager gets the prefab itself, not a copy made by GameData.Create.
		gm.GameDataPrefab = GameData.Prefab;
		gm.MainCamera = new GameObject("Main Camera").AddComponent<Camera>();
		gm.DirectionalLight = new GameObject("Sun").AddComponent<Light>();
		// TestVehicle is read when the scene is built, so Program sets it before Host.Start loads
		// this scene.
		gm.LocalTestVehicle = TestVehicle;
		gm.TestGearbox = GearboxType.eAutomatic;
		// A new light cargo prefab is built each time the scene is built.
		gm.LightCargoPrefab = GameData.LightCargo();
	}

	public static void BuildTraffic()
	{
		var traffic = new GameObject("Traffic").AddComponent<TrafficSystem>();
		traffic.CarPrefab = Runtime.Prefab("Car", car => { });
	}

	/// <summary>
	/// The HUD: its buttons and labels by field name; the quit dialog holds its own buttons.
	/// </summary>
	private static GameMenuHelper Hud(Transform ui)
	{
		var hud = Host.Child<GameMenuHelper>(ui, "HUD");
		// The quit confirmation starts hidden, and the four buttons below are its children, so
		// they show and hide with it.
		hud.QuitConfirm = Host.Child(hud.transform, "QuitConfirm");
		hud.QuitConfirm.SetActive(false);
		hud.QuitYes = Host.Button(hud.QuitConfirm.transform, "QuitYes", null);
		hud.QuitNo = Host.Button(hud.QuitConfirm.transform, "QuitNo", null);
		hud.QuitApp = Host.Button(hud.QuitConfirm.transform, "QuitApp", null);
		hud.DitchCargo = Host.Button(hud.QuitConfirm.transform, "DitchCargo", null);
		hud.Funds = Host.Child<UILabel>(hud.transform, "Funds");
		hud.Funds.gameObject.AddComponent<TweenScale>();
		hud.RouteDistance = Host.Child<UILabel>(hud.transform, "RouteDistance");
		hud.RouteDistance.gameObject.AddComponent<TweenScale>();
		hud.HeadlightBeam = Host.Button(hud.transform, "HeadlightBeam", null);
		// The WidgetHelper wraps the label that Host.Button put on the same object.
		hud.HeadlightBeam.gameObject.AddComponent<WidgetHelper>().Widgets = new UIWidget[] { hud.HeadlightBeam.GetComponent<UILabel>() };
		hud.Trailer = Host.Button(hud.transform, "Trailer", null);
		// The Trailer button's helper holds two child objects, TakeTrailer and DeliverTrailer.
		hud.Trailer.gameObject.AddComponent<WidgetHelper>().Objects = new[] { Host.Child(hud.Trailer.transform, "TakeTrailer"), Host.Child(hud.Trailer.transform, "DeliverTrailer") };
		hud.Help = Dialog<HelpUI>(ui, "Help");
		hud.BuyFuel = Dialog<BuyFuelUI>(ui, "Fuel");
		hud.Toll = Dialog<TollUI>(ui, "Toll");

		// One destination item prefab, with button, label and sprite, serves both the GPS list and
		// the job destination list.
		var item = Runtime.Prefab("Destination", i =>
		{
			i.AddComponent<UIButton>();
			i.AddComponent<UILabel>();
			i.AddComponent<UISprite>();
		});
		var gps = hud.SimpleGPS = Host.Child<SimpleGPSUI>(ui, "GPSDialog");
		gps.ItemPrefab = item;
		gps.List = Host.Child(gps.transform, "Destinations");
		gps.JobBtn = Host.Button(gps.transform, "NavigateJob", gps.OnJob);
		Host.Button(gps.transform, "NavigateFuel", gps.OnFuel);
		Host.Button(gps.transform, "CloseGPS", gps.Hide);
		// Each dialog is wired while active and then hidden.
		gps.gameObject.SetActive(false);

		var seat = hud.AdjustSeat = Host.Child<AdjustSeatUI>(ui, "AdjustSeatDialog");
		Host.Button(seat.transform, "SeatUp", seat.OnUp);
		Host.Button(seat.transform, "SeatDown", seat.OnDown);
		Host.Button(seat.transform, "SeatForward", seat.OnForward);
		Host.Button(seat.transform, "SeatBack", seat.OnBack);
		Host.Button(seat.transform, "SeatDone", seat.OnDone);
		seat.gameObject.SetActive(false);

		var dest = hud.JobDest = Host.Child<JobDestinationUI>(ui, "JobDestinations");
		dest.ItemPrefab = item;
		dest.List = Host.Child(dest.transform, "DestinationList");
		Host.Button(dest.transform, "CloseDestinations", dest.Hide);
		dest.gameObject.SetActive(false);

		// Fill runs first because BonusBtn is among the fields it creates, and the next line hooks
		// that button.
		var reward = hud.Reward = Host.Fill(Host.Child<RewardUI>(ui, "Reward"));
		reward.BonusBtn.onClick.Add(new EventDelegate(reward.OnBonus));
		Host.Button(reward.transform, "RewardOk", reward.OnOk);
		reward.gameObject.SetActive(false);
		// Fills the HUD fields not set above, such as FuelBtn, TollBtn and TakeJobBtn, which the
		// next line then hides.
		Host.Fill(hud);
		// The trailer, fuel, toll, take-job and headlight controls all start hidden.
		foreach (var hidden in new[] { hud.Trailer, hud.FuelBtn, hud.TollBtn, hud.TakeJobBtn, hud.HeadlightBeam })
			hidden.gameObject.SetActive(false);
		return hud;
	}

	/// <summary>
	/// A dialog in HelpUI's manner: pay, ad and cancel buttons, the first two with the price and offer.
	/// </summary>
	private static T Dialog<T>(Transform ui, string name) where T : HelpUI
	{
		// For the name Fuel this makes FuelDialog, with buttons FuelPay, FuelAd and FuelCancel.
		var d = Host.Child<T>(ui, name + "Dialog");
		d.gameObject.AddComponent<TweenAlpha>().duration = 0.3f;
		// PayLbl and AdLbl are the labels Host.Button put on the pay and ad buttons themselves.
		d.PayLbl = Host.Button(d.transform, name + "Pay", d.OnBuyMoney).GetComponent<UILabel>();
		d.AdLbl = Host.Button(d.transform, name + "Ad", d.OnBuyAds).GetComponent<UILabel>();
		Host.Button(d.transform, name + "Cancel", d.OnBuyCancel);
		d.gameObject.SetActive(false);
		return d;
	}
}
