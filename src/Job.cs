using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A job: cargo to take from a pickup to a destination.
/// </summary>
public class Job
{
	public int ID;
	public string Name;
	public object Data;
	public int TrailerType;
	public int CargoID;
	public string Pickup;
	public string PickupPort;
	public string DeliveryDestination;
	public string DeliveryMap;
	public string DeliveryPort;
	public List<string> TargetDestination;
	public string DestinationCompany;
	public string DestinationCompanyIcon;
	public int Progress;
	public bool International;

	public Job(IList data)
	{
		Data = data;
	}

	public string Destination
	{
		get { return TargetDestination != null && TargetDestination.Count > 0 ? TargetDestination[0] : null; }
	}

	public void ClearDestinations()
	{
	}

	public void AddDestination(JobDestination d)
	{
	}
}
