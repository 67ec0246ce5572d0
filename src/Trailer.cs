using UnityEngine;

/// <summary>
/// A trailer that a heavy truck hitches at its Anchor, carrying a cargo object on top.
/// </summary>
public class Trailer : CargoBase
{
	public Transform Transf;
	public Transform Anchor;
	public ConfigurableJoint Joint;
	public Behaviour Stand;
	public Renderer Renderer;
	public int PrefabIdx;

	private GameObject _cargo;

	public override bool IsVisibleCargo()
	{
		return false;
	}

	public override string BaseType()
	{
		return (int)Type + "|" + PrefabIdx;
	}

	/// <summary>
	/// The trailer's mass with its cargo's.
	/// </summary>
	public float CalculateTowMass()
	{
		Rigidbody cargo = _cargo != null ? _cargo.GetComponent<Rigidbody>() : null;
		return GetComponent<Rigidbody>().mass + (cargo != null ? cargo.mass : 0f);
	}

	public void AttachCargo(GameObject cargo)
	{
		_cargo = cargo;
		cargo.transform.SetParent(Transf, false);
		cargo.transform.localPosition = Vector3.up;
	}

	public override GameObject DetachCargo()
	{
		GameObject cargo = _cargo;
		_cargo = null;
		if (cargo != null)
			cargo.transform.parent = null;
		return cargo;
	}

	public override void Reset()
	{
		base.Reset();
		Stand.enabled = true;
	}
}
