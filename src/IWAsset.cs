using UnityEngine;

/// <summary>
/// Base of the things placed in a cell that a route can lead to or the vehicle can use.
/// </summary>
public class IWAsset : MonoBehaviour
{
	/// <summary>
	/// The game manager, which the assets tell what happens at them.
	/// </summary>
	protected CTSGameManager GM
	{
		get { return GameManager.Instance() as CTSGameManager; }
	}

	/// <summary>
	/// True when the collider belongs to the player's vehicle.
	/// </summary>
	protected bool IsPlayer(Collider other)
	{
		return other.GetComponentInParent<IWPlayer>() != null;
	}
}
