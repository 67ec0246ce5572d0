using System.Collections.Generic;

/// <summary>
/// A cargo centre.
/// </summary>
public class IWCargoCenter : IWAsset
{
	public bool Initialized;

	public bool IsParkingEnabled() { return false; }
	public void EnableParking() { }
	public void RemoveParking() { }
	public void InitJobs(List<Job> jobs, bool lqJob) { }
	public void Add(CargoBase cb) { }
	public void Remove(CargoBase cb) { }
	public void ActivatePickup(bool activate) { }
}
