/*
 * Wraps one drive's record dictionary from the profile's stats list, so the setters write straight
 * into the data that is saved.
 */
using System.Collections;

/// <summary>
/// Statistics of one drive, kept in the profile's saved data.
/// </summary>
public class Stats
{
	private IDictionary _data;

	public Stats(IDictionary data)
	{
		_data = data;
	}

	public int VehicleId { get { return SSTools.GetDictInt("vehicle", _data); } set { _data["vehicle"] = value; } }
	public int PlayTime { get { return SSTools.GetDictInt("time", _data); } set { _data["time"] = value; } }
	public int Distance { get { return SSTools.GetDictInt("distance", _data); } set { _data["distance"] = value; } }
	/// <summary>
	/// Read as a float; a missing key gives 0, as the int fields get from GetDictInt.
	/// </summary>
	public float Fuel { get { return _data.Contains("fuel") ? SSTools.ToFloat(_data["fuel"]) : 0f; } set { _data["fuel"] = value; } }
	public int Jobs { get { return SSTools.GetDictInt("jobs", _data); } set { _data["jobs"] = value; } }
}
