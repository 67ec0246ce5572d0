/// <summary>
/// eNone is never used as an index; the others index the controls sheet's gearbox toggles.
/// </summary>
public enum GearboxType
{
	eNone = -1,
	eAutomatic = 0,
	eManual
}
