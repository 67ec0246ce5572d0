using UnityEngine;

/// <summary>
/// The dialog listing a job's destinations.
/// </summary>
public class JobDestinationUI : MonoBehaviour
{
	public string FindSpriteName(string company) { return null; }
	public void Initialize(Job j, IWCargoCenter cc, CargoBase cb) { }
}
