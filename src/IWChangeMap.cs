using UnityEngine;

/// <summary>
/// Takes the vehicle to another map (a ferry): active only with a ticket, when the vehicle drives in.
/// </summary>
public class IWChangeMap : IWAsset
{
	public string MapName;
	public string Spawn;

	void Awake()
	{
		GetComponent<Collider>().enabled = false;
	}

	void Start()
	{
		GM.OnChangeMapLoaded(this);
	}

	public void Activate()
	{
		GetComponent<Collider>().enabled = true;
	}

	void OnTriggerEnter(Collider other)
	{
		if (IsPlayer(other))
			GM.OnChangeMap(this);
	}
}
