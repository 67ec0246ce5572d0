/*
 * Runs traffic around the player's waypoint each frame. While under MaxCars it spawns at most one
 * car per frame at a random next waypoint of the player's. Each car moves toward its target, takes
 * a random onward waypoint on arrival, and is destroyed when too far away or at a dead end.
 * Suspend stops all of Update, and Clear destroys every car.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The traffic level's cars: spawned at the waypoints ahead of the player's, they drive from waypoint to
/// waypoint and are removed when they get far from the player. A cell's suspended traffic stands still.
/// </summary>
public class TrafficSystem : MonoBehaviour
{
	public GameObject CarPrefab;
	public int MaxCars = 3;
	public float Speed = 12f;
	public float MaxDistance = 400f;

	private static TrafficSystem _instance;
	/// <summary>
	/// Each car paired with the waypoint it is driving to.
	/// </summary>
	private List<KeyValuePair<Transform, TrafficWaypoint>> _cars = new List<KeyValuePair<Transform, TrafficWaypoint>>();
	private bool _suspended;

	public static TrafficSystem Instance()
	{
		return _instance;
	}

	public int CarCount { get { return _cars.Count; } }

	void Awake()
	{
		_instance = this;
	}

	void Update()
	{
		CTSGameManager gm = GameManager.Instance() as CTSGameManager;
		TrafficWaypoint w = gm != null ? gm.GetPlayerVehicleWaypoint() : null;
		if (_suspended || w == null)
			return;

		TrafficWaypoint start = w.Destinations.Length > 0 ? w.Destinations[Random.Range(0, w.Destinations.Length)] : null;
		// A car spawns only where the start waypoint leads on and the game manager does not need
		// that spot free.
		if (_cars.Count < MaxCars && start != null && start.Destinations.Length > 0 && !gm.NeedFreeRoad(start.Transf.position))
		{
			Transform car = ((GameObject)Instantiate(CarPrefab, start.Transf.position, start.Transf.rotation)).transform;
			_cars.Add(new KeyValuePair<Transform, TrafficWaypoint>(car, start.Destinations[Random.Range(0, start.Destinations.Length)]));
		}

		// Runs backwards so RemoveCar can drop entries without skipping any.
		for (int i = _cars.Count - 1; i >= 0; --i)
		{
			Transform car = _cars[i].Key;
			TrafficWaypoint target = _cars[i].Value;
			IWCellData cell = IWManager.Instance.CellAt(car.position);
			if (cell != null && cell.cell.NPCsSuspended)
				continue;
			// The fraction is Speed times the frame time over the remaining distance, so the car
			// covers about Speed units a second. For example, 12 × 0.02 / 48 gives 0.005, which is
			// 0.24 units. Near the end the fraction passes 1 and Lerp clamps it, so the car lands
			// exactly on the waypoint.
			car.position = Vector3.Lerp(car.position, target.Transf.position, Speed * Time.deltaTime / Mathf.Max(Vector3.Distance(car.position, target.Transf.position), 0.01f));
			if (car.position == target.Transf.position && target.Destinations.Length > 0)
			{
				_cars[i] = new KeyValuePair<Transform, TrafficWaypoint>(car, target.Destinations[Random.Range(0, target.Destinations.Length)]);
				car.LookAt(_cars[i].Value.Transf.position);
			}
			if (Vector3.Distance(car.position, w.Transf.position) > MaxDistance || (car.position == target.Transf.position && target.Destinations.Length == 0))
				RemoveCar(i);
		}
	}

	private void RemoveCar(int i)
	{
		Destroy(_cars[i].Key.gameObject);
		_cars.RemoveAt(i);
	}

	/// <summary>
	/// Stops spawning and moving cars.
	/// </summary>
	public void Suspend()
	{
		_suspended = true;
	}

	public void Clear()
	{
		for (int i = _cars.Count - 1; i >= 0; --i)
			RemoveCar(i);
	}
}
