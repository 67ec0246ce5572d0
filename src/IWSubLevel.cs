/// <summary>
/// A named part of the map that a cell belongs to.
/// </summary>
public class IWSubLevel
{
	public string Name;
}
