/// <summary>
/// A cell with a cargo centre; its arrows lead into the centre or out of the cell.
/// </summary>
public class IWCargoCell : IWCell
{
	public void ResetDirectionArrows()
	{
		HideDirectionArrow();
	}

	public void ShowCargoEntryDirection(IWDirection dir)
	{
		ShowArrow("cargo centre, coming from " + dir);
	}

	public void ShowCargoExitDirection(IWDirection dir)
	{
		ShowArrow("leave to " + dir);
	}
}
