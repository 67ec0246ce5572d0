/// <summary>
/// One cell of a route: where the route comes in and where it goes on.
/// </summary>
public class IWRouteStep
{
	public string key;
	public IWDirection entry;
	public IWDirection exit;
}
