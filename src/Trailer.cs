using UnityEngine;

/// <summary>
/// A trailer that a heavy truck hitches.
/// </summary>
public class Trailer : CargoBase
{
	public Transform Transf;
	public Transform Anchor;
	public ConfigurableJoint Joint;
	public Behaviour Stand;
	public Renderer Renderer;
	public int PrefabIdx;

	public float CalculateTowMass() { return 0f; }
	public void AttachCargo(GameObject cargo) { }
}
