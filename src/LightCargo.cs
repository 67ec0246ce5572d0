using UnityEngine;

/// <summary>
/// Cargo that a light truck loads, on a light trailer or alone.
/// </summary>
public class LightCargo : CargoBase
{
	public LTTrailer Trailer;
	public Renderer CargoRenderer;
	public int MaterialSlot;

	public override string BaseType()
	{
		return Trailer != null ? (int)Type + "|" + Trailer.PrefabIdx : base.BaseType();
	}
}
