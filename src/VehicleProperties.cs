using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A vehicle of the game data: its prefab, engine, gearbox and upgrades, and the fields saved with the player.
/// </summary>
public class VehicleProperties : MonoBehaviour
{
	public int ID;
	public string Name;
	public GameObject Prefab;
	public EngineData Engine;
	public GearboxData Gearbox;
	public UpgradeProperties[] Upgrades = new UpgradeProperties[0];

	#region Saved
	public IDictionary State = new Dictionary<string, object>();
	public string SpawnCell;
	public string WorldMap;
	public bool Snow;
	public bool Outside = true;
	public float Fuel = 100f;
	public int Mileage;
	public int Jobs;
	public bool Ticket;
	public int ActiveChassis;
	#endregion

	public void SetClimate(bool snow, bool outside)
	{
		Snow = snow;
		Outside = outside;
	}

	/// <summary>
	/// The engine's curve with the torque deltas of the owned upgrades added at each point.
	/// </summary>
	public TorqueCurveData[] GetTorqueCurve()
	{
		TorqueCurveData[] curve = new TorqueCurveData[Engine.TorqueCurve.Length];
		for (int i = 0; i < curve.Length; ++i)
		{
			curve[i] = new TorqueCurveData();
			curve[i].rpm = Engine.TorqueCurve[i].rpm;
			curve[i].torque = Engine.TorqueCurve[i].torque;
			foreach (UpgradeProperties u in OwnedUpgrades())
			{
				if (u.Engine != null)
					curve[i].torque += EngineData.GetTorqueAtRpm(curve[i].rpm, u.Engine.TorqueCurve);
			}
		}
		return curve;
	}

	/// <summary>
	/// The gear ratios (reverse, neutral, then forward) of the last owned gearbox upgrade, else of the vehicle's gearbox.
	/// </summary>
	public float[] GetGears()
	{
		GearboxData gearbox = Gearbox;
		foreach (UpgradeProperties u in OwnedUpgrades())
		{
			if (u.Gearbox != null)
				gearbox = u.Gearbox;
		}
		return gearbox.Gears;
	}

	private List<UpgradeProperties> OwnedUpgrades()
	{
		LocalPlayer local = LocalPlayer.Instance();
		List<UpgradeProperties> owned = new List<UpgradeProperties>();
		foreach (UpgradeProperties u in Upgrades)
		{
			if (local.IsItem(u.ID))
				owned.Add(u);
		}
		return owned;
	}

	#region Saved data
	public Dictionary<string, object> Serialize()
	{
		Dictionary<string, object> d = new Dictionary<string, object>();
		d.Add("state", State);
		d.Add("spawn", SpawnCell);
		d.Add("map", WorldMap);
		d.Add("fuel", Fuel);
		d.Add("mileage", Mileage);
		d.Add("jobs", Jobs);
		d.Add("chassis", ActiveChassis);
		d.Add("ticket", Ticket);
		d.Add("snow", Snow);
		d.Add("outside", Outside);
		return d;
	}

	public void Deserialize(IDictionary d)
	{
		State = d["state"] as IDictionary ?? new Dictionary<string, object>();
		SpawnCell = SSTools.GetDictString("spawn", d);
		WorldMap = SSTools.GetDictString("map", d);
		Fuel = SSTools.ToFloat(d["fuel"]);
		Mileage = SSTools.GetDictInt("mileage", d);
		Jobs = SSTools.GetDictInt("jobs", d);
		ActiveChassis = SSTools.GetDictInt("chassis", d);
		Ticket = Equals(d["ticket"], true);
		Snow = Equals(d["snow"], true);
		Outside = Equals(d["outside"], true);
	}
	#endregion
}
