/// <summary>
/// The sides of a cell; a cell's road exits are a combination of them.
/// </summary>
[System.Flags]
public enum IWDirection
{
	IWNone = 0,
	IWNorth = 1,
	IWSouth = 2,
	IWWest = 4,
	IWEast = 8
}
