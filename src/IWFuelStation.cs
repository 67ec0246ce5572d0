using UnityEngine;

/// <summary>
/// Tells the game manager when the player's vehicle drives in or out.
/// </summary>
public class IWFuelStation : IWAsset
{
	void OnTriggerEnter(Collider other)
	{
		if (IsPlayer(other))
			GM.OnFuelStation(true);
	}

	void OnTriggerExit(Collider other)
	{
		if (IsPlayer(other))
			GM.OnFuelStation(false);
	}
}
