/// <summary>
/// The kinds of trailer a job can need; eNone for light cargo carried on the truck.
/// </summary>
public enum TrailerType
{
	eNone,
	eFlatbed,
	eBox
}
