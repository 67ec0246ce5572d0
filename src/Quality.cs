/// <summary>
/// Graphics quality; shadows are off only at eLow.
/// </summary>
public enum Quality
{
	eLow,
	eHigh
}
