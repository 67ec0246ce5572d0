using UnityEngine;

/// <summary>
/// An upgrade the player can own (item ID): an engine delta curve and fuel change, a gearbox, or a bigger tank.
/// </summary>
public class UpgradeProperties : MonoBehaviour
{
	public int ID;
	public string Name;
	public UpgradeProperties DependsOn;
	public EngineData Engine;
	public GearboxData Gearbox;
	public float FuelTank;
}
