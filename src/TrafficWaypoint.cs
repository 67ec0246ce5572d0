using UnityEngine;

/// <summary>
/// A point of the road network; Destinations are the waypoints that can follow it.
/// </summary>
public class TrafficWaypoint : MonoBehaviour
{
	public Transform Transf;
	public TrafficWaypoint[] Destinations = new TrafficWaypoint[0];

	void Awake()
	{
		Transf = transform;
	}
}
