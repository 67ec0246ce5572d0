/// <summary>
/// A road at a side of a cell and its waypoint.
/// </summary>
public class IWRoadData
{
	public IWDirection direction;
	public TrafficWaypoint waypoint;
}
