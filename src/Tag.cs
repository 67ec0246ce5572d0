using UnityEngine;

/// <summary>
/// Holds a value for the object it is on, e.g. the mode a toggle selects.
/// </summary>
public class Tag : MonoBehaviour
{
	public int IntValue;
	public string StringValue;
	public object ObjectValue;
}
