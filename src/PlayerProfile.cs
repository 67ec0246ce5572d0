using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The player's profile on the game server, with a statistics record for each drive. Saved with the player.
/// </summary>
public class PlayerProfile
{
	private IDictionary _data;

	public PlayerProfile(IDictionary data)
	{
		_data = data;
	}

	public int ID
	{
		get { return SSTools.GetDictInt("id", _data); }
	}

	public Stats AddStats()
	{
		Dictionary<string, object> d = new Dictionary<string, object>();
		(_data["stats"] as IList).Add(d);
		return new Stats(d);
	}
}
