/// <summary>
/// Values shared between the scenes and the developer switches.
/// </summary>
public static class Globals
{
	/// <summary>
	/// The steering schemes, in the order of the PlayerInput lists of the game manager and the controls sheet.
	/// </summary>
	public enum InputModeType
	{
		eButtons,
		eSteeringWheel
	}

	public static bool ShowFPS;
	public static bool Beta;
	public static string NextLevelName;
}
