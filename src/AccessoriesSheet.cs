/// <summary>
/// The garage sheet for the vehicle's accessories.
/// </summary>
public class AccessoriesSheet : MenuSheet
{
	private VehicleInputManager _vim;

	/// <summary>
	/// The vehicle the sheet works on.
	/// </summary>
	public VehicleInputManager VIM
	{
		set { _vim = value; }
	}
}
