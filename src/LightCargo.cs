using UnityEngine;

/// <summary>
/// Cargo that a light truck loads.
/// </summary>
public class LightCargo : CargoBase
{
	public LTTrailer Trailer;
	public Renderer CargoRenderer;
	public int MaterialSlot;
}
