using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A job from the server's list [id, name, trailer type, cargo id], kept as Data for saving. TargetDestination
/// holds the destination cell, or for an international job the route [pickup port, delivery map, delivery
/// port, delivery cell]; the other destination fields follow from it.
/// </summary>
public class Job
{
	public int ID;
	public string Name;
	public object Data;
	public int TrailerType;
	public int CargoID;
	public string Pickup;
	public string DestinationCompany;
	public string DestinationCompanyIcon;
	public int Progress;

	/// <summary>
	/// The destinations to choose from.
	/// </summary>
	public List<JobDestination> Destinations = new List<JobDestination>();
	public List<string> TargetDestination;

	public Job(IList data)
	{
		Data = data;
		ID = Convert.ToInt32(data[0]);
		Name = data[1] as string;
		TrailerType = Convert.ToInt32(data[2]);
		CargoID = Convert.ToInt32(data[3]);
	}

	public bool International { get { return TargetDestination != null && TargetDestination.Count == 4; } }

	/// <summary>
	/// The cell to drive to first: the destination, or for an international job the pickup port.
	/// </summary>
	public string Destination { get { return TargetDestination != null && TargetDestination.Count > 0 ? TargetDestination[0] : null; } }
	public string PickupPort { get { return International ? TargetDestination[0] : null; } }
	public string DeliveryMap { get { return International ? TargetDestination[1] : null; } }
	public string DeliveryPort { get { return International ? TargetDestination[2] : null; } }
	public string DeliveryDestination { get { return International ? TargetDestination[3] : null; } }

	public void ClearDestinations()
	{
		Destinations.Clear();
	}

	public void AddDestination(JobDestination d)
	{
		Destinations.Add(d);
	}
}
