/// <summary>
/// The asset a route leads to.
/// </summary>
public class IWDestination
{
	public IWAsset Asset;
}
