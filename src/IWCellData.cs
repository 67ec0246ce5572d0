using System.Collections.Generic;

/// <summary>
/// A cell of the loaded map: its object, its sub-level and the data of its assets.
/// </summary>
public class IWCellData
{
	public IWCell cell;
	public IWSubLevel sublevel;
	public List<IWAssetData> assets = new List<IWAssetData>();
}
