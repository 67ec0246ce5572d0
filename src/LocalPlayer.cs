using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player on this device: settings, funds, owned items, the profile and the saved fields of the
/// vehicles. Loaded from PlayerPrefs once and written back by Save.
/// </summary>
public class LocalPlayer
{
	/// <summary>
	/// Funds of a new player; the game server starts a new profile with the same.
	/// </summary>
	public const int StartFunds = 5000;

	/// <summary>
	/// The item that the ad-free purchase unlocks.
	/// </summary>
	public const int AdFreeItem = 1000;

	private const string PrefsKey = "player";

	private static LocalPlayer _instance;

	private Dictionary<string, object> _data;
	private PlayerProfile _profile;
	private AdsManager _ads = new AdsManager();
	private float _timeStart;

	public static LocalPlayer Instance()
	{
		if (_instance == null)
			_instance = new LocalPlayer();
		return _instance;
	}

	private LocalPlayer()
	{
		_data = SSTools.FromJson(PlayerPrefs.GetString(PrefsKey, "{}")) as Dictionary<string, object>;
		_timeStart = Time.realtimeSinceStartup;
		if (!_data.ContainsKey("profile"))
		{
			Dictionary<string, object> profile = new Dictionary<string, object>();
			profile.Add("id", 1);
			profile.Add("stats", new List<object>());
			_data["profile"] = profile;
		}
		_profile = new PlayerProfile(_data["profile"] as IDictionary);
	}

	#region Properties
	public PlayerProfile ActiveProfile { get { return _profile; } }
	public AdsManager Ads { get { return _ads; } }

	/// <summary>
	/// Set once the menu has run; a world scene started alone plays its test vehicle.
	/// </summary>
	public bool RealGameplay { get; set; }
	public bool LoadAdOnLevelLoad { get; set; }
	public bool ServerSaved { get; set; }

	public int VehicleID { get { return GetInt("vehicle", 0); } set { _data["vehicle"] = value; } }
	public Globals.InputModeType InputMode { get { return (Globals.InputModeType)GetInt("input", 0); } set { _data["input"] = (int)value; } }
	public GearboxType Gearbox { get { return (GearboxType)GetInt("gearbox", (int)GearboxType.eNone); } set { _data["gearbox"] = (int)value; } }
	public Quality GameQuality { get { return (Quality)GetInt("quality", (int)Quality.eHigh); } set { _data["quality"] = (int)value; } }
	public int Funds { get { return GetInt("funds", StartFunds); } set { _data["funds"] = value; } }
	public int Jobs { get { return GetInt("jobs", 0); } set { _data["jobs"] = value; } }
	public int DriveCam { get { return GetInt("drivecam", 0); } set { _data["drivecam"] = value; } }
	public string Token { get { return GetString("token", string.Empty); } set { _data["token"] = value; } }

	public bool Traffic { get { return GetInt("traffic", 1) == 1; } }
	public int RainMode { get { return GetInt("rain", 0); } }
	public int DayNightType { get { return GetInt("daynight", 0); } }
	public int AdValue { get { return GetInt("advalue", 100); } }
	public int FuelPrice { get { return GetInt("fuelprice", 2); } }
	public string Spawn { get { return GetString("spawn", "0_0 IWSouth"); } }

	/// <summary>
	/// Time of day, 0 to 1, at TimeStart.
	/// </summary>
	public float TimeOfDay { get { return GetFloat("timeofday", 0.35f); } }
	public float TimeStart { get { return _timeStart; } }

	/// <summary>
	/// Seconds of a whole day.
	/// </summary>
	public float DayLength { get { return GetFloat("daylength", 1200f); } }
	#endregion

	#region Items
	public bool IsItem(int id)
	{
		return Items.Contains(id);
	}

	public void AddItem(int id)
	{
		if (!IsItem(id))
			Items.Add(id);
	}

	public void RemoveItem(int id)
	{
		Items.Remove(id);
	}

	private IList Items
	{
		get
		{
			if (!_data.ContainsKey("items"))
				_data["items"] = new List<object>();
			return _data["items"] as IList;
		}
	}
	#endregion

	public bool IsAds()
	{
		return !IsItem(AdFreeItem);
	}

	public bool IsShadows()
	{
		return GameQuality != Quality.eLow;
	}

	/// <summary>
	/// Stores the player and the saved fields of each vehicle; the clock goes on from the current time of day.
	/// </summary>
	public void Save(GameDataProperties data)
	{
		float td = TimeOfDay + (Time.realtimeSinceStartup - _timeStart) / DayLength;
		_data["timeofday"] = td - Mathf.FloorToInt(td);
		_timeStart = Time.realtimeSinceStartup;

		foreach (VehicleProperties vp in data.Vehicles)
			Vehicles[vp.ID.ToString()] = vp.Serialize();

		PlayerPrefs.SetString(PrefsKey, SSTools.ToJson(_data));
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Puts the saved fields back on a vehicle, if it was saved.
	/// </summary>
	public void LoadVehicle(VehicleProperties vp)
	{
		IDictionary d = Vehicles.Contains(vp.ID.ToString()) ? Vehicles[vp.ID.ToString()] as IDictionary : null;
		if (d != null)
			vp.Deserialize(d);
	}

	private IDictionary Vehicles
	{
		get
		{
			if (!_data.ContainsKey("vehicles"))
				_data["vehicles"] = new Dictionary<string, object>();
			return _data["vehicles"] as IDictionary;
		}
	}

	private int GetInt(string key, int def)
	{
		return _data.ContainsKey(key) ? SSTools.GetDictInt(key, _data) : def;
	}

	private float GetFloat(string key, float def)
	{
		return _data.ContainsKey(key) ? SSTools.ToFloat(_data[key]) : def;
	}

	private string GetString(string key, string def)
	{
		return _data.ContainsKey(key) ? SSTools.GetDictString(key, _data) : def;
	}
}
