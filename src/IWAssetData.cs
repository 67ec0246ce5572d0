/// <summary>
/// An asset of a map cell: its kind (CargoCenter, FuelStation, TollGate, ChangeMap), its place in the
/// cell and its custom data, e.g. "CargoCenter": [id, company, light (0/1), parking places].
/// </summary>
public class IWAssetData
{
	public string type;
	public float x;
	public float z;
	public object custom;
}
