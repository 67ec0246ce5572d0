using UnityEngine;

/// <summary>
/// Trailer prefabs of one trailer type.
/// </summary>
[System.Serializable]
public class TrailerPrefabs
{
	public TrailerType Type;
	public GameObject[] Prefabs;
}

/// <summary>
/// The game's data: vehicles, cargo and trailers. Put on the "_GameData_" prefab; the vehicles get their
/// saved fields back when it is created.
/// </summary>
public class GameDataProperties : MonoBehaviour
{
	public VehicleProperties[] Vehicles = new VehicleProperties[0];
	public CargoProperties[] Cargo = new CargoProperties[0];
	public TrailerPrefabs[] Trailers = new TrailerPrefabs[0];

	void Awake()
	{
		LocalPlayer local = LocalPlayer.Instance();
		foreach (VehicleProperties vp in Vehicles)
			local.LoadVehicle(vp);
	}

	/// <summary>
	/// null when the id is unknown.
	/// </summary>
	public VehicleProperties GetVehicle(int id)
	{
		foreach (VehicleProperties vp in Vehicles)
			if (vp.ID == id)
				return vp;
		return null;
	}

	/// <summary>
	/// null when the id is unknown.
	/// </summary>
	public CargoProperties GetCargo(int id)
	{
		foreach (CargoProperties cp in Cargo)
			if (cp.ID == id)
				return cp;
		return null;
	}

	/// <summary>
	/// An idx of -1 (or out of range) picks one of the type's prefabs and writes its index back.
	/// </summary>
	public GameObject GetTrailerPrefab(TrailerType type, ref int idx)
	{
		foreach (TrailerPrefabs t in Trailers)
		{
			if (t.Type != type || t.Prefabs.Length == 0)
				continue;
			if (idx < 0 || idx >= t.Prefabs.Length)
				idx = Random.Range(0, t.Prefabs.Length);
			return t.Prefabs[idx];
		}
		return null;
	}
}
