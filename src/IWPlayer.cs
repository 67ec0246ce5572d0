using UnityEngine;

/// <summary>
/// Marks the player's vehicle; the world keeps its cell and the waypoint it came in by.
/// </summary>
public class IWPlayer : MonoBehaviour
{
	private static IWPlayer _instance;

	public static IWPlayer Instance { get { return _instance; } }
	public IWCell Cell { get; set; }
	public TrafficWaypoint Waypoint { get; set; }

	void Awake()
	{
		_instance = this;
	}

	/// <summary>
	/// Forgets the cell and waypoint, so the world finds them again.
	/// </summary>
	public void Reset()
	{
		Cell = null;
		Waypoint = null;
	}
}
