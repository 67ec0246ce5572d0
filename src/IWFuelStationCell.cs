/// <summary>
/// A cell with a fuel station; its arrows lead into the station or out of the cell.
/// </summary>
public class IWFuelStationCell : IWCell
{
	public void ResetDirectionArrows()
	{
		HideDirectionArrow();
	}

	public void ShowFuelEntryDirection(IWDirection dir)
	{
		ShowArrow("fuel station, coming from " + dir);
	}

	public void ShowFuelExitDirection(IWDirection dir)
	{
		ShowArrow("leave to " + dir);
	}
}
