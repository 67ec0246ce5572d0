/*
 * Checks that LocalPlayer settings and one vehicle's fields survive a save and reload. Values are
 * set on a freshly reset player and written with Save. The cached player instance is then dropped,
 * and a new copy of the same data prefab is read back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class LocalPlayerTests
{
	public LocalPlayerTests() => Play.Reset();

	[Fact]
	public void PlayerAndVehicleFieldsAreSavedAndLoadedBack()
	{
		var prefab = Runtime.Prefab("data", d =>
		{
			var vp = d.AddComponent<VehicleProperties>();
			vp.ID = 2;
			d.AddComponent<GameDataProperties>().Vehicles = new[] { vp };
		});
		var data = ((GameObject)Object.Instantiate(prefab)).GetComponent<GameDataProperties>();
		var local = LocalPlayer.Instance();
		// A fresh player starts with StartFunds, no gearbox choice and ads on.
		Assert.Equal((LocalPlayer.StartFunds, GearboxType.eNone, true), (local.Funds, local.Gearbox, local.IsAds()));
		local.Funds = 1234;
		local.AddItem(9);
		local.InputMode = Globals.InputModeType.eSteeringWheel;
		local.Gearbox = GearboxType.eManual;
		local.ActiveProfile.AddStats().Distance = 500;
		var v = data.GetVehicle(2);
		v.State = new Dictionary<string, object> { { "axpos", -1 } };
		v.SpawnCell = "2_3 IWEast";
		v.WorldMap = "SouthAmerica.json";
		v.Fuel = 42.5f;
		v.Mileage = 12000;
		v.Jobs = 4;
		v.ActiveChassis = 2;
		v.Ticket = true;
		v.SetClimate(true, true);
		local.Save(data);

		Play.ReloadPlayer();
		// The first data object is destroyed and a new one is instantiated from the prefab, so the
		// vehicle values asserted below can only come from the saved data.
		Object.DestroyImmediate(data.gameObject);
		v = ((GameObject)Object.Instantiate(prefab)).GetComponent<GameDataProperties>().GetVehicle(2);
		local = LocalPlayer.Instance();
		Assert.Equal((1234, true, false), (local.Funds, local.IsItem(9), local.IsItem(8)));
		Assert.Equal((Globals.InputModeType.eSteeringWheel, GearboxType.eManual), (local.InputMode, local.Gearbox));
		Assert.Equal(1, local.ActiveProfile.ID);
		Assert.Equal(-1, SSTools.GetDictInt("axpos", v.State));
		Assert.Equal(("2_3 IWEast", "SouthAmerica.json", 42.5f), (v.SpawnCell, v.WorldMap, v.Fuel));
		Assert.Equal((12000, 4, 2), (v.Mileage, v.Jobs, v.ActiveChassis));
		Assert.True(v.Ticket && v.Snow && v.Outside);
		// An ID that is not in the prefab's vehicle list returns null.
		Assert.Null(data.GetVehicle(5));
	}
}
