/// <summary>
/// What a route leads to: IWDestination3 a cargo centre, IWDestination4 a fuel station.
/// </summary>
public enum IWDestinationType
{
	IWDestination3 = 3,
	IWDestination4 = 4
}
