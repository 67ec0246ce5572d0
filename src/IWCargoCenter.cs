using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A cargo centre: when its cell loads it asks for its jobs and puts their cargo in a row beside its
/// parking, its trigger. With parking enabled, a vehicle with cargo in it makes this the cargo's centre and
/// shows the trailer button.
/// </summary>
public class IWCargoCenter : IWAsset
{
	public bool Initialized;

	/// <summary>
	/// A centre for light trucks: its jobs are light cargo.
	/// </summary>
	public bool Light;
	public int Places = 4;

	private List<CargoBase> _cargo = new List<CargoBase>();
	private bool _parking;

	void Start()
	{
		GM.OnCargoCenterLoaded(this);
	}

	/// <summary>
	/// The cargo goes back to the pool when the centre's cell goes.
	/// </summary>
	void OnDestroy()
	{
		if (GM != null)
			foreach (CargoBase cb in _cargo)
				GM.ReleaseCacheObject(cb.GetCacheKey(), cb.gameObject);
	}

	/// <summary>
	/// Spawns the jobs' cargo, once; lqJob: the current job goes here, so the parking opens.
	/// </summary>
	public void InitJobs(List<Job> jobs, bool lqJob)
	{
		if (Initialized)
			return;
		Initialized = true;
		if (lqJob)
			EnableParking();
		for (int i = 0; i < jobs.Count && i < Places; ++i)
		{
			Vector3 pos = transform.position + new Vector3(i * 10f, 0.8f, 25f);
			GameObject go = Light ? GM.SpawnLightCargo(jobs[i], pos, Vector3.zero) : GM.SpawnTrailer(jobs[i], pos, Vector3.zero);
			CargoBase cb = go.GetComponent<CargoBase>();
			cb.CargoCenter = this;
			Add(cb);
		}
	}

	public void Add(CargoBase cb)
	{
		_cargo.Add(cb);
	}

	public void Remove(CargoBase cb)
	{
		_cargo.Remove(cb);
	}

	/// <summary>
	/// The cargo waiting here moves with the centre's cell when the world origin moves.
	/// </summary>
	public void MoveCargo(Vector3 shift)
	{
		foreach (CargoBase cb in _cargo)
			cb.transform.position += shift;
	}

	/// <summary>
	/// Opens or closes the pickup zones of the centre's cargo.
	/// </summary>
	public void ActivatePickup(bool activate)
	{
		foreach (CargoBase cb in _cargo)
			cb.GetComponent<Collider>().enabled = activate;
	}

	public bool IsParkingEnabled()
	{
		return _parking;
	}

	public void EnableParking()
	{
		_parking = true;
	}

	public void RemoveParking()
	{
		_parking = false;
	}

	void OnTriggerEnter(Collider other)
	{
		CargoBase cargo = GM.VIM.Cargo;
		if (!_parking || !IsPlayer(other) || cargo == null)
			return;
		cargo.CargoCenter = this;
		GM.OnCargoTriggered(true);
	}

	void OnTriggerExit(Collider other)
	{
		CargoBase cargo = GM.VIM.Cargo;
		if (!_parking || !IsPlayer(other) || cargo == null)
			return;
		cargo.CargoCenter = null;
		GM.OnCargoTriggered(false);
	}
}
