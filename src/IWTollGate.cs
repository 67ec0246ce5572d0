using UnityEngine;

/// <summary>
/// A toll gate, or a ferry's: tells the game manager when the player's vehicle is at it. Open lifts the
/// barrier, which closes again behind the vehicle.
/// </summary>
public class IWTollGate : IWAsset
{
	public int PriceInAdValue = 1;
	public bool Ferry;
	public GameObject Barrier;

	public void Open()
	{
		Barrier.SetActive(false);
	}

	void OnTriggerEnter(Collider other)
	{
		if (IsPlayer(other))
			GM.OnTollGate(true, this);
	}

	void OnTriggerExit(Collider other)
	{
		if (!IsPlayer(other))
			return;
		Barrier.SetActive(true);
		GM.OnTollGate(false, this);
	}
}
