using UnityEngine;

/// <summary>
/// Base of the cargo a vehicle carries.
/// </summary>
public class CargoBase : MonoBehaviour
{
	public static CargoBase current;
	public Job Job;
	public IWCargoCenter CargoCenter;

	public bool IsVisibleCargo() { return true; }
	public string GetCacheKey() { return null; }
	public GameObject DetachCargo() { return null; }
	public int BaseType() { return 0; }
	public void Reset() { }
}
