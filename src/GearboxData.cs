/*
 * Asset holding gear ratios, final drive and shift time.
 */
using UnityEngine;

[CreateAssetMenu]
public class GearboxData : ScriptableObject {
	public string Name;

	[SerializeField, HideInInspector]
	public float[] Gears;
	public float FinalDrive;
	public float ShiftTime = 0.7f;
}
